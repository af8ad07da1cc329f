namespace Corvus.Core.Constants
{
    public class AXIS
    {
        // in the order of CorvusImageControl.CalibrationPoint.ActualOrEstimated (ACTUAL, ESTIMATED)
        public enum AOE
        {
            Active,
            Estimated
        }
    }
}
