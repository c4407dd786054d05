/*
 * Internal ConvertRawToUs contract, either for a whole frame or for one ushort with a GainDelay
 * and an inch flag.
 */
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    internal interface IRawToUsConverter
    {
        void ConvertRawToUs(IDataFrame frame);
        double ConvertRawToUs(ushort value, GainDelay gainDelay, bool inch);
    }
}
