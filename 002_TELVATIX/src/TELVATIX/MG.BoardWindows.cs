namespace TELVATIX
{
	/// <summary>
	/// Part 002's four board windows beside the plain board's dialog; piInitControl creates them.
	/// </summary>
	public partial class MG
	{
		public static UC300StepperIO UC300stepperio;
		public static UC3005LPT UC3005lpt;
		public static MK44 MK44A;
		public static Isobob ISOBOB;
	}
}
