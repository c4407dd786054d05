/*
 * Lists the files in a directory and loads devices by deserializing each file's stream and casting
 * the result to the requested device type. Every Load overload ends in LoadFromStream, which also
 * sets the device's file name to the name it was loaded under. LoadAll walks the listing, handing
 * each device to one callback and each failure to another, and LoadAllAndReport gathers those
 * failures into a single message box after the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Serialization;

internal sealed class MxdFileLoader : IMxdFileLoader
{

    public MxdFileLoader()
    {
    }

    /// <summary>
    /// A missing directory is created first, so a new directory yields an empty list; a failed
    /// creation and an IOException from the listing are both rethrown as EldedexException with the
    /// directory in the message.
    /// </summary>
    public IList<MxdFileSource> GetList(string directory)
    {
        bool missing = !Directory.Exists(directory);
        if (missing)
        {
            try
            {
                Directory.CreateDirectory(directory);
            }
            catch (Exception ex)
            {

                UserMessage message = new UserMessage(StringPool.GetString(-854582123) + directory);
                throw new EldedexException(message, ex);
            }
        }

        try
        {
            return (from path in Directory.GetFiles(directory, StringPool.GetString(-854584512))
                    select new MxdFileSource(path)).ToList();
        }
        catch (IOException ex)
        {

            UserMessage message = new UserMessage(StringPool.GetString(-854584484) + directory);
            throw new EldedexException(message, ex);
        }
    }

    /// <summary>
    /// Stops early once the result reports completion. A null device or any exception, including
    /// one thrown by onLoaded, is recorded with the file name as the message and passed to onError,
    /// and the loop goes on to the next file.
    /// </summary>
    private void LoadAll<T>(Action<T> onLoaded, Action<OperationResult> onError, string directory) where T : class, IDevice
    {
        OperationResult result = new OperationResult();
        foreach (MxdFileSource source in GetList(directory))
        {
            bool completed = result.GetIsCompleted();
            if (completed)
            {
                break;
            }

            result.SetMessage(source.Name);
            try
            {
                T device = Load<T>(source);
                bool loaded = device != null;
                if (loaded)
                {
                    onLoaded(device);
                }

                else
                {
                    result.SetError(null);
                    onError(result);
                }
            }
            catch (Exception ex)
            {
                result.SetError(ex);
                onError(result);
            }
        }
    }

    public void LoadAllAndReport<T>(Action<T> onLoaded, string directory) where T : class, IDevice
    {

        List<OperationResult> errors = new List<OperationResult>();
        LoadAll<T>(delegate (T device)
        {

            onLoaded(device);
        }
        , delegate (OperationResult error) { errors.Add(error); }, directory);
        // The box is shown only when at least one file failed.
        bool hasErrors = errors.HasItems();
        if (hasErrors)
        {

            MessageBox.Show(StringPool.GetString(-854584528) + string.Join(StringPool.GetString(-854587168), (from error in errors select error.GetMessage()).ToArray()) + StringPool.GetString(-854589039), StringPool.GetString(-854584328));
        }
    }

    public T Load<T>(string path) where T : class, IDevice
    {

        T device = Load<T>(new MxdFileSource(path));
        return device;
    }

    public T Load<T>(MxdFileSource source) where T : class, IDevice
    {
        // The stream is disposed whether deserialization returns or throws.
        using (Stream stream = source.GetStream())
        {
            return LoadFromStream<T>(stream, source.Name);
        }
    }

    public T Load<T>(byte[] data, string name) where T : class, IDevice
    {
        try
        {
            using (MemoryStream stream = new MemoryStream(data))
            {

                return LoadFromStream<T>(stream, name);
            }
        }
        catch (Exception ex)
        {

            string format = StringPool.GetString(-854584330);
            // Any failure, a null array included, is rethrown with the name and the array length,
            // which is null when no array was given.
            int? length = ((data == null) ? (int?)(null) : (int?)(data.Length));
            string message = string.Format(format, name, length);
            throw new Exception(message, ex);
        }
    }

    private T LoadFromStream<T>(Stream stream, string name) where T : class, IDevice
    {

        IMxSerializable value = new BinarySerializer().Deserialize(stream);
        // The cast throws InvalidCastException when the file holds a type other than T.
        T device = (T)(value);
        // The stored file name is replaced by the name this file is loaded from.
        device.FileName = name;
        return device;
    }
}
