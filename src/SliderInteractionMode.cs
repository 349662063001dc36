/*
 * Slider interaction modes, in the settings dialog's combo order.
 */
namespace CryoCommon
{
	public enum SliderInteractionMode
	{
		Indicator,
		IndicatorBug,
		Drag,
		Automation
	}
}
