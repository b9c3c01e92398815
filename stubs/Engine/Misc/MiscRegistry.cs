// Stand-in helper (not a Unity type): live-object registries and the per-frame tick for the plain physics,
// navigation and other engine components that are not MonoBehaviours and so get no Update from the player loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class MiscRegistry
    {
        private static bool hooked;
        private static readonly List<Action<float>> tickers = new List<Action<float>>();

        /// <summary>True for a component that is alive and attached to an active object in the scene (not a prefab asset).</summary>
        internal static bool InScene(Component c) =>
            !(c is null) && !c.destroyed && c.attachedTo != null && !c.attachedTo.destroyed && !c.attachedTo.isAsset && c.attachedTo.activeInHierarchy;

        /// <summary>Live members of a registry; destroyed ones are dropped from the list.</summary>
        internal static List<T> Live<T>(List<T> all) where T : Component
        {
            all.RemoveAll(c => c is null || c.destroyed);
            var result = new List<T>();
            foreach (var c in all)
                if (InScene(c)) result.Add(c);
            return result;
        }

        /// <summary>Runs the tick once a frame (after the scripts' Update and coroutines, before LateUpdate).</summary>
        internal static void AddTicker(Action<float> tick)
        {
            tickers.Add(tick);
            if (hooked) return;
            hooked = true;
            StandIn.OnFrame += () =>
            {
                foreach (var t in tickers.ToArray()) t(Time.deltaTime);
            };
        }
    }
}
