namespace BrisaVo.Core.State
{
    internal interface IDispatcher
    {
        /// <summary>
        /// Accepts an act in string form as well as an object.
        /// </summary>
        void Dispatch(string actionString);
        void Dispatch(IAct act);
    }
}
