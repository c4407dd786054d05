namespace BrisaVo.Core.Formula
{
    /// <summary>
    /// Formula values of a session by kind: each archive gives one value per frame.
    /// </summary>
    public interface IFormulaArchivePack
    {
        T GetFormulaArchive<T>() where T : class;
    }
}
