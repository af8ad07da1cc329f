/*
 * Holds a camera's make, up to two model strings, a pinchshion value and the sensor width and
 * height, filled by one of three constructors.
 */
namespace DrataTix
{
    internal class CameraConstants
    {
        public string cMake = string.Empty;
        public string cModel1 = string.Empty;
        public string cModel2 = string.Empty;
        public double cPinchshion;
        public double cSensorWidth;
        public double cSensorHeight;


        /// <summary>
        /// Leaves the strings empty and the numbers at 0.
        /// </summary>
        public CameraConstants()
        {
        }
        /// <summary>
        /// This form takes a single model string and sets cModel2 to empty.
        /// </summary>
        public CameraConstants(string pMake, string pModel1, double pPinchshion, double pSensorWidth, double pSensorHeight)
        {
            cMake = pMake;
            cModel1 = pModel1;
            cModel2 = string.Empty;
            cPinchshion = pPinchshion;
            cSensorWidth = pSensorWidth;
            cSensorHeight = pSensorHeight;
        }
        public CameraConstants(string pMake, string pModel1, string pModel2, double pPinchshion, double pSensorWidth, double pSensorHeight)
        {
            cMake = pMake;
            cModel1 = pModel1;
            cModel2 = pModel2;
            cPinchshion = pPinchshion;
            cSensorWidth = pSensorWidth;
            cSensorHeight = pSensorHeight;
        }
    }
}
