namespace TELVATIX
{
	/// <summary>
	/// The ISOBOB board's monitor window: port 1's twelve outputs and fifteen inputs
	/// (ISOBOBKonvOut, ISOBOBKonvInp), status, analog DROs and settings, driven through window 4.
	/// </summary>
	public class Isobob : BoardWindow
	{
		public Isobob()
			: base(12, 15, Module1.KlikkISOBOB, Module1.IndexChange4, 4)
		{
		}
	}
}
