/*
 * Plain data holder for a step-rate limit, a connection flag and Szam.
 */
using System.Windows.Forms;


namespace TELVATIX
{
	public class CNC
	{
		public int MaxStepRate;
		public bool Connect;
		public int Szam;
	}
}
