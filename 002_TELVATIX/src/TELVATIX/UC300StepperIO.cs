namespace TELVATIX
{
	/// <summary>
	/// The stepper board's monitor window: its eight outputs and eight inputs (StepperKonvOut,
	/// StepperKonvInp), status, analog DROs and settings, driven through window 2.
	/// </summary>
	public class UC300StepperIO : BoardWindow
	{
		public UC300StepperIO()
			: base(8, 8, Module1.KlikkStepper, Module1.IndexChange2, 2)
		{
		}
	}
}
