/*
 * Alert sounds a slider can play; None plays nothing.
 */
namespace CryoCommon
{
	public enum SliderSound
	{
		None,
		PressureHigh,
		PressureLow,
		TempHigh,
		TempLow
	}
}
