/*
 * Declares the tutorial's skill levels and special operations, plus a timed coroutine that plays a
 * fade and then three bumps.
 */
using System.Collections;
using UnityEngine;

public partial class TutorialStateManager : AnimEffectBox
{
    public enum TutorialLevel { Newbie, Amateur, Pro }

    private enum SpecialOperation {
        NoOp,
        AlmostFailed,
        DoesntKnowCockpitView,
        DoesntKnowOverview,
        DoesntKnowCloseCameraDistance,
        DoesntKnowLockingBehind,
        TurnsLeftToCrashAIs,
    }

    /// <summary>
    /// Runs as a Unity coroutine, so it needs StartCoroutine; the fade starts at 3.3 s and the
    /// bumps at 4.8, 5.05 and 5.3 s.
    /// </summary>
    private IEnumerator animAlmostFailed() {
        yield return new WaitForSeconds(3.3f);
        AEBInstance.StartAnimation(AnimType.FadeOutIn);
        yield return new WaitForSeconds(1.5f);
        AEBInstance.StartAnimation(AnimType.Bump);
        yield return new WaitForSeconds(0.25f);
        AEBInstance.StartAnimation(AnimType.Bump);
        yield return new WaitForSeconds(0.25f);
        AEBInstance.StartAnimation(AnimType.Bump);
    }
}
