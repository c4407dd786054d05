namespace BrisaVo.SDK.Configs
{
    /// <summary>
    /// Section names of the config store.
    /// </summary>
    internal static class CONSTS
    {
        public const string SECTION_CREEPB = "CreepB";
    }
}
