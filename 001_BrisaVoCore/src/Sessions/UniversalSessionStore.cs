/*
 * Holds a session's calibrated data and raw data, and sends every incoming frame through an
 * appender delegate chosen by whoever builds it. The two data references have only private setters
 * and change after construction only through AcceptStore.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using BrisaVo.Core.Models;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Sessions
{
    internal class UniversalSessionStore : ISessionStore
    {
        public UniversalSessionStore(Action<IDataFrame> appender,
                                     ISessionData data, ISessionData raw)
        {
            _appender = appender;
            SetDataRaw(raw);
            SetData(data);
        }

        public ISessionData Data
        {
            get { return _data; }
        }
        private void SetData(ISessionData value)
        {
            _data = value;
        }

        public ISessionData DataRaw
        {
            get { return _dataRaw; }
        }
        private void SetDataRaw(ISessionData value)
        {
            _dataRaw = value;
        }

        /// <summary>
        /// Replaces both data references with the other store's, so callers holding this object see
        /// the rebuilt data.
        /// </summary>
        public void AcceptStore(ISessionStore store)
        {
            SetData(store.Data);
            SetDataRaw(store.DataRaw);
            // Later frames go through the accepted store, into the data now held here.
            _appender = frame => store.AcceptFrames(new[] { frame });
        }
        public void AcceptFrame([NotNull] IDataFrame frame)
        {
            _appender(frame);
        }
        /// <summary>
        /// Frames are appended one at a time in enumeration order, each through the same appender.
        /// </summary>
        public void AcceptFrames([NotNull] IEnumerable<IDataFrame> frames)
        {
            foreach (var frame in frames)
            {
                _appender(frame);
            }
        }

        private Action<IDataFrame> _appender;
        private ISessionData _data;
        private ISessionData _dataRaw;
    }
}
