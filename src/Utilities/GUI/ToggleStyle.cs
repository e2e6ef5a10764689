using UnityEngine.UI;

namespace Utilities.GUI
{
    /// <inheritdoc />
    /// <summary>
    ///     Handles toggle themes. Determines whether or not to have an option clicked (Hybrid Checkbox/Button).
    ///     <para></para>
    ///     <para></para>Used for any checkboxes.
    ///     <para></para>
    ///     <para></para>Turn:
    ///     <br />ApplySkin: Gets the <c>Image[]</c> and <c>Toggle</c> components, then sets everything that is needed.
    /// </summary>
    /// <remarks>See also: <see cref="GuiStyle" /> (base), <see cref="StyleData" /> (data)
    /// <para></para><see cref="DropdownStyle" /> (similar), <see cref="ButtonStyle" /> (same), <see cref="SliderStyle" />
    /// (same), <see cref="InputFieldStyle" /> (same), <see cref="CustomInputField" /> (alters behavior).</remarks>
    public class ToggleStyle : GuiStyle
    {
        /// <summary>
        /// image[0] is the box and target graphic, image[1] the checkmark; this relies on child
        /// order.
        /// </summary>
        protected override void ApplySkin()
        {
            var image = GetComponentsInChildren<Image>();
            var toggle = GetComponent<Toggle>();

            toggle.transition = Selectable.Transition.SpriteSwap;
            toggle.targetGraphic = image[0];
            image[0].sprite = Skin.GetSprite();
            image[0].type = Image.Type.Sliced;
            toggle.spriteState = Skin.GetTransitions();

            // The checkmark uses the first of the skin's other sprites.
            image[1].sprite = Skin.GetOther()[0];
        }
    }
}
