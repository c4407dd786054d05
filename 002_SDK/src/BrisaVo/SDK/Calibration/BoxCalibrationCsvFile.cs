/*
 * Declares a class with no fields, members or behaviour.
 */
namespace BrisaVo.SDK.Calibration
{
    class BoxCalibrationCsvFile
    {
       
    }
}
