/*
 * Contract for objects that build DOTween tweens or sequences and control their playback.
 */
using DG.Tweening;

public interface IPlayableTween
{
    Tween CreateTween();
    Sequence CreateSequence();
    void Play();
    void Pause();
    void Stop();
    void Complete();
    void Restart();
}
