// Stand-in for the Rayka ad plugin (raykaadplugin, com.raykad.show): a cached video is ready at once and, shown,
// reports a full view.
using UnityEngine;

namespace raykaadplugin
{
    public class AdPlugin
    {
        public interface AdCallback
        {
            void onVideoReady();
            void onVideoResult(bool state);
        }

        AdCallback callback;

        public void initializeAd(AdCallback callback) => this.callback = callback;

        public void cacheVideo(string zoneId) => callback.onVideoReady();

        public void showVideo(string zoneId)
        {
            Debug.Log("Rayka: video shown to the end " + zoneId);
            callback.onVideoResult(true);
        }
    }
}

namespace com.raykad.show
{
    // Only imported by the game; the type keeps the namespace declared.
    internal static class Placeholder { }
}
