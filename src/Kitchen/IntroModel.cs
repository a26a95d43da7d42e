/*
 * Drives the intro window's state: init picks a random hint index from a count read from
 * localization and announces it through OnChanged. Once a progress source is set, Tick maps that
 * source's 0..1 progress into the from..to range, scales it by 100 and publishes each change under
 * FIELD_PROGRESS. Tick reads _progressSource directly, so setProgressSource must be called before
 * the first tick.
 */
using Engine;
using Engine.Localization;
using UnityEngine;
using Zenject;

namespace Kitchen
{
    public class IntroModel : IIntroModel, ITickable
    {
        /// <summary>
        /// Listeners get these names as the first OnChanged argument, which tells a progress update
        /// from a hint update.
        /// </summary>
        public const string FIELD_PROGRESS = "progress";
        public const string FIELD_HINT = "hint";

        private readonly ILocalization _localization;
        private readonly ILog _log;
        private readonly IRandom _random;

        /// <summary>
        /// Tick interpolates between _totalFrom and _totalTo, which are on a 0..1 scale; _progress
        /// holds the last published value on the 0..100 scale.
        /// </summary>
        private AsyncProcess _progressSource;
        private float _totalFrom;
        private float _totalTo;
        private float _progress;

        public IntroModel(ILocalization localization, ILog log, IRandom random)
        {
            _localization = localization;
            _log = log;
            _random = random;
        }

        public System.Action<string, object, object> OnChanged { get; set; }

        public int hint { get; private set; }

        public void init()
        {
            initHint();
            WindowModelHelper.safeCall(OnChanged, FIELD_HINT, 0, hint);
        }

        private void initHint()
        {
            // The hint count arrives as a localized string; if it does not parse as an integer, an
            // error is logged and the count falls back to 0.
            string hintMax = _localization["HINT_PRELOADER_COUNT"];
            int hintMax2;
            if (!int.TryParse(hintMax, out hintMax2))
            {
                _log.logErrorFormat("hintCount no parsed");
                hintMax2 = 0;
            }

            hint = _random.Range(0, hintMax2);
        }

        public void setProgressSource(AsyncProcess progressSource, float from, float to)
        {
            _progressSource = progressSource;
            _totalFrom = from;
            _totalTo = to;

            // Starts at the larger bound times 100, e.g. 0.8 gives 80, while Tick lerps between
            // the bounds and scales the result by 100.
            if (to > from)
            {
                progress = (int) (to * 100);
            }
            else
            {
                progress = (int) (from * 100);
            }
        }

        public float progress
        {
            get { return _progress; }
            // Every assignment publishes FIELD_PROGRESS with _totalFrom as the old-value argument,
            // not the previous progress.
            private set
            {
                _progress = value;
                WindowModelHelper.safeCall(OnChanged, FIELD_PROGRESS, _totalFrom, _progress);
            }
        }

        public void Tick()
        {
            Debug.Log("TICK");
            if (!_progressSource.isDone)
            {
                // Example: from 0.2, to 0.8 and source progress 0.5 give Lerp 0.5, published as
                // 50.
                var progress = Mathf.Lerp(_totalFrom, _totalTo, _progressSource.progress) * 100;

                // Only a differing value is assigned, so listeners hear nothing on ticks where
                // progress did not move; once the source reports done, updates stop.
                if (this.progress != progress)
                {
                    this.progress = progress;
                }
            }
        }

        public void destroy()
        {
        }
    }
}
