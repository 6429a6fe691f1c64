/*
 * Declares three quality levels, Low, Medium and High, numbered 0 to 2.
 */
namespace Lannetra.Components.GlobalHelper
{
    public enum QualityStage
    {
        Low, Medium, High
    }
}
