/*
 * Computes and caches formula results for a session, one FormulaFrame per frame with a slot for
 * each mask. Init binds the session and empties the cache, so it must come before every other
 * call. Calc covers only the frames added since its last run, and each getter calls it first.
 * Init, Calc, ReCalc and the getters all lock the cache object, and the nested Calc calls take
 * that lock again, which Monitor allows.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.Core.Formula.Cache;
using BrisaVo.Core.Formula.Calculators;
using BrisaVo.Core.Formula.Data;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;
using BrisaVo.SDK.Models;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Formula
{
    internal partial class FormulaPack : IFormulaPack
    {
        private readonly FormulaFrameCache _cache = new FormulaFrameCache();
        private ISession _session;

        public void Init(ISession session)
        {
            lock (_cache)
            {
                _session = session;
                _cache.Clear();
            }
        }

        /// <summary>
        /// Calculates the frames added to the session since the last call.
        /// </summary>
        public void Calc()
        {
            lock (_cache)
            {
                var framesCount = _session.FramesCount;
                // When the cache holds as many frames as the session or more, nothing is
                // recalculated or dropped. Cached results stay until ReCalc clears them.
                if (_cache.Count >= framesCount)
                {
                    return;
                }
                var masks = Masks;
                // Formulas are enumerated once per Calc, so the same instances handle every new
                // frame.
                var formulas = new List<IFormula>();
                foreach (var formula in this)
                {
                    formulas.Add(formula);
                }
                var firstFrame = _session.GetFrameInfo(0);
                for (int frameNo = _cache.Count; frameNo < framesCount; frameNo++)
                {
                    var result = new FormulaFrame(masks.Count);
                    var target = new FormulaCalcTarget(frameNo, _session.GetFrame(frameNo), firstFrame, masks, result);
                    foreach (var formula in formulas)
                    {
                        formula.Calc(target);
                    }
                    // The result is stored only after all formulas have run, so a formula that
                    // reads the cache while handling frame N sees only frames 0 to N-1.
                    _cache.Add(result);
                }
            }
        }

        /// <summary>
        /// Calculates every frame again, e.g. after the frames or masks changed.
        /// </summary>
        public void ReCalc()
        {
            lock (_cache)
            {
                _cache.Clear();
                Calc();
            }
        }

        public IList<DrawnMask> Masks => _session.Masks.Masks;

        public BrisaVoDataUnits DataUnits => _session.DataUnits;

        public IFormulaFrame Get(int frameNo)
        {
            lock (_cache)
            {
                Calc();
                return _cache.Get(frameNo);
            }
        }

        public IFormulaFrame GetByFrameNoOrLast(int frameNo)
        {
            lock (_cache)
            {
                Calc();
                // A frame number past the end falls back to the last frame. With 10 cached frames,
                // frameNo 25 reads index 9; with none, index -1 is passed and the list throws.
                return _cache.Get(System.Math.Min(frameNo, _cache.Count - 1));
            }
        }

        public IEnumerable<IFormulaFrame> Get(Range range)
        {
            lock (_cache)
            {
                Calc();
                // ToList drains the lazy range while the lock is held, so the caller gets a fixed
                // list.
                return _cache.GetMaskFrames(new FormulaMaskRange(range.From, range.To)).ToList();
            }
        }

        public int GetMaxFrameNo()
        {
            lock (_cache)
            {
                Calc();
                return _cache.Count - 1;
            }
        }

        public IEnumerator<IFormula> GetEnumerator()
        {
            if (_session.Data is CalibrationSessionData)
            {
                yield return new CalibrationTimeFormula();
            }
            else
            {
                yield return new SessionTimeFormula();
            }
            yield return new CogFormula(_cache);
            yield return new TotalPressureFormula(_cache);
            yield return new WeightFormula(_session.Device);
            yield return new DispersionIndexFormula();
        }
    }
}
