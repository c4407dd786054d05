/*
 * Gives callers of the SDK one static entry point for its services. Every accessor constructs a
 * new concrete implementation and returns it typed as its interface, so no instance is cached or
 * shared between calls, and each caller owns what it receives. Callers that need one shared
 * converter, serializer or factory must keep the returned object themselves. SetLogger is the only
 * member that changes shared state: it passes the logger to LogBridge, which SDK code such as the
 * serial port scan uses to report errors.
 */
using BrisaVo.SDK.Calibration.Box;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;


namespace BrisaVo.SDK.Api
{
    public static class SdkServiceLocator
    {
        /// <summary>
        /// Forwards to LogBridge, so the logger applies to every later log call made through it
        /// anywhere in the SDK.
        /// </summary>
        public static void SetLogger(ISdkLogger logger)
        {
            LogBridge.SetLogger(logger);
        }

        public static ICsvParser CsvParser()
        {
            ICsvParser instance = new CsvParser();
            return instance;
        }

        public static IFrameOffsetter FrameOffsetter()
        {
            IFrameOffsetter instance = new FrameOffsetter();
            return instance;
        }

        public static IFrameCsvSerializerFactory FrameCsvSerializerFactory()
        {
            IFrameCsvSerializerFactory instance = new BrisaVo.SDK.Serialization.FrameCsvSerializerFactory();
            return instance;
        }

        public static IDataUnitsDetector DataUnitsDetector()
        {
            IDataUnitsDetector instance = new DataUnitsDetector();
            return instance;
        }

        public static IUnitsConverter UnitsConverter()
        {
            IUnitsConverter instance = new PressureUnitConverter();
            return instance;
        }

        public static IBinarySerializer Serializer()
        {
            IBinarySerializer instance = new BinarySerializer();
            return instance;
        }

        public static IFrameProcessorFactory FrameProcessorFactory()
        {
            IFrameProcessorFactory instance = new FrameProcessorFactory();
            return instance;
        }

        public static IDevicePortFinderFactory DevicePortFinderFactory()
        {
            IDevicePortFinderFactory instance = new DevicePortFinderFactory();
            return instance;
        }

        public static IDeviceFactory DeviceFactory()
        {
            IDeviceFactory instance = new DeviceFactory();
            return instance;
        }

        public static ISensorCalibrationSetFactory SensorCalibrationSetFactory()
        {
            ISensorCalibrationSetFactory instance = new SensorCalibrationSetFactory();
            return instance;
        }

        public static ISensorCalibrationFactory SensorCalibrationFactory()
        {
            ISensorCalibrationFactory instance = new SensorCalibrationFactory();
            return instance;
        }

        public static IMxdFileLoader MxdFileLoader()
        {
            IMxdFileLoader instance = new MxdFileLoader();
            return instance;
        }
    }
}
