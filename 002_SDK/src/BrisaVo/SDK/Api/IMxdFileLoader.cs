/*
 * Declares the ways to load device driver files: listing a directory's sources, loading all of
 * them with a callback, or loading one by path, by listed source, or from bytes with a name.
 */
using System;
using System.Collections.Generic;
using BrisaVo.SDK.Devices;

namespace BrisaVo.SDK.Api
{
    /// <summary>
    /// Loads devices from their driver files (*.mxd).
    /// </summary>
    public interface IMxdFileLoader
    {
        IList<MxdFileSource> GetList(string directory);

        void LoadAllAndReport<T>(Action<T> onLoaded, string directory) where T : class, IDevice;

        T Load<T>(string path) where T : class, IDevice;

        T Load<T>(MxdFileSource source) where T : class, IDevice;

        T Load<T>(byte[] data, string name) where T : class, IDevice;
    }
}
