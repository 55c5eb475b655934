// Stand-in for the Deema ad SDK: a built video reports ready at once and, played, completes, is dismissed and
// reports the next one ready.
using System;
using UnityEngine;

namespace Deema
{
    public class Singleton<T> where T : new()
    {
        public static T Instance { get; } = new T();
    }

    public class DeemaSDK
    {
        public VideoBuilder CreateVideo() => new VideoBuilder();
    }

    public class VideoBuilder
    {
        readonly Video video = new Video();

        public VideoBuilder SetPlacementId(string placementId) { video.placementId = placementId; return this; }

        /// <summary>
        /// OnError and OnAdRequestCanceled are dropped, so neither is ever called here, whereas the
        /// SDK's builder takes them to report failures and cancelled requests.
        /// </summary>
        public VideoBuilder SetVideoCallback(Action<bool> OnComplete = null, Action<Exception> OnError = null, Action OnReady = null,
            Action OnVideoDismiss = null, Action OnAdRequestCanceled = null)
        {
            video.onComplete = OnComplete;
            video.onReady = OnReady;
            video.onDismiss = OnVideoDismiss;
            return this;
        }

        public Video Build()
        {
            video.onReady?.Invoke();
            return video;
        }
    }

    public class Video
    {
        internal string placementId;
        internal Action<bool> onComplete;
        internal Action onReady, onDismiss;

        public void Play()
        {
            Debug.Log("Deema: video shown to the end " + placementId);
            onComplete?.Invoke(true);
            onDismiss?.Invoke();
            onReady?.Invoke();
        }
    }
}
