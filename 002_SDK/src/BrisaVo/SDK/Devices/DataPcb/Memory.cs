/*
 * Immutable set of integer values decoded from a device memory dump by MemoryParser.
 */
namespace BrisaVo.SDK.Devices.DataPcb
{
    public class Memory
    {
        private readonly int counter;
        private readonly int parameterA;
        private readonly int parameterC;
        private readonly int reserve;
        private readonly int parameterB;

        /// <summary>
        /// The argument order differs from the property order: parameterA, parameterC, counter,
        /// reserve, parameterB. MemoryParser passes them in exactly this order, and swapping two
        /// ints here would still compile.
        /// </summary>
        public Memory(int parameterA, int parameterC, int counter, int reserve, int parameterB)
        {
            this.counter = counter;
            this.parameterA = parameterA;
            this.parameterC = parameterC;
            this.reserve = reserve;
            this.parameterB = parameterB;
        }

        public int Counter
        {
            get { return counter; }
        }

        public int ParameterA
        {
            get { return parameterA; }
        }

        public int ParameterC
        {
            get { return parameterC; }
        }

        public int ParameterB
        {
            get { return parameterB; }
        }

        public int Reserve
        {
            get { return reserve; }
        }
    }
}
