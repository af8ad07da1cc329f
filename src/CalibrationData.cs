/*
 * Holds one image's calibration result: an image path, a cvtUsed string, five calibration points
 * and a calibrated flag. The constructor sets every value once, and the class exposes them only
 * through getters.
 */
using System.Windows.Forms;
using static DrataTix.CorvusImageControl;
using BaseClasses;

namespace DrataTix
{
    public class CalibrationData
    {

        private string imagePath = "";
        public string ImagePath
        {
            get { return imagePath; }
        }

        private string cvtUsed = "";
        public string CvtUsed
        {
            get { return cvtUsed; }
           
        }

        /// <summary>
        /// The field initializers give each point a fresh CalibrationPoint, but the only
        /// constructor always overwrites them, so a null argument leaves the matching property
        /// null.
        /// </summary>
        private CalibrationPoint ptUpper = new CalibrationPoint();
        public CalibrationPoint CalibrationPointUpper
        {
            get { return ptUpper; }
        }

        private CalibrationPoint ptMiddle = new CalibrationPoint();
        public CalibrationPoint CalibrationPointMiddle
        {
            get { return ptMiddle; }
        }

        private CalibrationPoint ptLower = new CalibrationPoint();
        public CalibrationPoint CalibrationPointLower
        {
            get { return ptLower; }
        }


        private CalibrationPoint ptAux = new CalibrationPoint();
        public CalibrationPoint CalibrationPointAux
        {
            get { return ptAux; }
        }

        private CalibrationPoint ptAux2 = new CalibrationPoint();
        public CalibrationPoint CalibrationPointAux2
        {
            get { return ptAux2; }
        }

        /// <summary>
        /// This defaults to true, but the only constructor replaces it with pCalibrated.
        /// </summary>
        private bool  cCalibrated = true;
        public bool Calibrated
        {
            get { return cCalibrated; }
        }

        /// <summary>
        /// Every value must be supplied here because no property has a setter. Each argument is
        /// assigned straight to its backing field.
        /// </summary>
        public CalibrationData(string imagePath, string cvtUsed, CalibrationPoint upperPt, CalibrationPoint middlePt, CalibrationPoint lowerPt, CalibrationPoint auxPt, CalibrationPoint aux2Pt, bool pCalibrated)
        {
            this.imagePath = imagePath;
            ptUpper = upperPt;
            ptMiddle = middlePt;
            ptLower = lowerPt;
            ptAux = auxPt;
            ptAux2 = aux2Pt;
            this.cvtUsed = cvtUsed;
            cCalibrated = pCalibrated;
       
        }

       
    }
}
