using UnityEngine;

/// <summary>
/// The pressed state and textures of a button: the same as the rating screen's button state.
/// </summary>
public class ButtonState : RatingButtonState
{
}
