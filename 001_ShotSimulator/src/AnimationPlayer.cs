/*
 * Plays the clips of the Animation component on this object by index, and reports each finished
 * pass through completeCallback by timing passes itself. play resets the counters and cross-fades
 * to the clip. Update adds frame time and fires the callback once for each clip length that has
 * gone by. Pause saves the clip time and stops it; Resume restarts it from that time. The clip
 * list is built lazily, and building it also fetches the Animation component that Pause and Resume
 * use.
 */
using System;
using UnityEngine;

public class AnimationPlayer : MonoBehaviour
{

    public float speed = 1f;

    Animation animationMain = null;

    AnimationClip[] _animationClips = null;
    string _animationName = "";
    WrapMode _wrapMode = WrapMode.Default;
    int _index = 0;
    bool _playing = false;
    /// <summary>
    /// Seconds since play, not counting paused time; divided by _animationTime it gives the number
    /// of finished passes.
    /// </summary>
    float _playingTime = 0;

    float _animationTime = 0;

    /// <summary>
    /// Passes already reported; Update compares it with the pass count derived from _playingTime.
    /// </summary>
    int _completeCount = 0;
    public Action<AnimationPlayerCompleteResult> completeCallback = null;

    AnimationClip[] animationClips
    {
        get
        {
            if (animationMain == null)
                animationMain = GetComponent<Animation>();

            if (_animationClips == null)
            {
                // Filled in the order the Animation component enumerates its states, so play's
                // index follows that order. speed is written into every state only here, on the
                // first access, because the array is then cached.
                _animationClips = new AnimationClip[animationMain.GetClipCount()];//clip的count，即个数清晰
                int tIndex = 0;
                foreach (AnimationState tAnimationState in animationMain)
                {
                    tAnimationState.speed = speed;
                    _animationClips[tIndex] = animationMain.GetClip(tAnimationState.name);
                    tIndex++;
                }
            }
            return _animationClips;
        }
    }

    public void play(int index, WrapMode wrapMode = WrapMode.Default)
    {
        // Clears any pause first, so a play call made while paused starts counting at once instead
        // of being held back by _pausing.
        Resume();

        _wrapMode = wrapMode;

        _index = index;
        _playing = true;
        _playingTime = 0;
        _completeCount = 0;

        // Duration of one pass at the current speed, e.g. a 2 s clip at speed 2 gives 1 s. With
        // speed 0 the division gives infinity, the pass count stays 0 and the callback never
        // fires.
        _animationTime = animationClips[index].length / speed;
        _animationName = animationClips[index].name;

        animationMain[_animationName].wrapMode = wrapMode;
        animationMain[_animationName].speed = speed;

        animationMain.CrossFade(_animationName);
    }

    private void Update()
    {
        if (_playing && !_pausing)
        {
            _playingTime += Time.deltaTime;

            // Example: _animationTime 1 and _playingTime 2.3 gives 2 passes; with _completeCount 1
            // one callback fires this frame. Only one pass is reported per frame, so a long frame
            // that covers several passes catches up over later frames.
            if ((int)(_playingTime / _animationTime) > _completeCount)
            {
                _completeCount++;

                // Loop keeps counting and reports every pass; any other wrap mode stops counting
                // after the first report.
                if (_wrapMode != WrapMode.Loop)
                    _playing = false;

                if (completeCallback != null)
                {
                    AnimationPlayerCompleteResult r = new AnimationPlayerCompleteResult();
                    r.index = _index;
                    r.animationName = _animationName;
                    r.completeCount = _completeCount;
                    completeCallback(r);
                }
            }
        }
    }

    float animationPauseTime = 0;
    bool _pausing = false;
    public void Pause()
    {
        if (_pausing == true)
            return;
        _pausing = true;

        // The saved time is only taken if something was playing; Resume always restores the last
        // saved value.
        if (_playing)
        {
            _playing = false;
            AnimationState tAni = animationMain[_animationName];
            if (tAni)
            {
                animationPauseTime = tAni.time;
                animationMain.Stop(_animationName);
            }
        }
    }

    public void Resume()
    {
        if (_pausing == true)
        {
            _pausing = false;

            // _playing is set again without checking whether a clip was playing before the pause.
            _playing = true;
            AnimationState tAni = animationMain[_animationName];
            if (tAni)
            {
                tAni.time = animationPauseTime;
                animationMain.Play(_animationName);
            }
        }
    }

    /// <summary>
    /// Stops the clip in the Animation component only; _playing and the pass counters stay as they
    /// are.
    /// </summary>
    public void StopAnimation(int index)
    {
        string tAnimationName = animationClips[index].name;
        animationMain.Stop(tAnimationName);
    }

}


/// <summary>
/// Data passed to completeCallback: clip index, clip name and passes finished so far (1 for the
/// first).
/// </summary>
public class AnimationPlayerCompleteResult
{
    public int index;
    public string animationName = "";
    public int completeCount = 0;
}
