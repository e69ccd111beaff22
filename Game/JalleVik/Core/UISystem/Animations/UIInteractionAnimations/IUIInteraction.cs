/*
 * Contract for a UI interaction animation, exposing only a single Play method.
 */
namespace JalleVik.Core.UISystem.Animations.UIInteractionAnimations
{
    public interface IUIInteraction
    {
        void Play();
    }
}
