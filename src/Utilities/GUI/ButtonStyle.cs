using UnityEngine.UI;

namespace Utilities.GUI
{
    /// <inheritdoc />
    /// <summary>
    ///     Handles button themes. Applies a list of sprites to a button.
    ///     <para></para>
    ///     <para></para>Turn:
    ///     <br />ApplySkin: Gets the <c>Image</c>, <c>Button</c>, and <c>TMP_Text[]</c> components, then sets everything that is
    ///     needed.
    /// </summary>
    /// <remarks>See also: <see cref="GuiStyle" /> (base), <see cref="StyleData" /> (data)
    /// <para></para><see cref="DropdownStyle" /> (similar), <see cref="InputFieldStyle" /> (same), <see cref="SliderStyle" />
    /// (same), <see cref="ToggleStyle" /> (same), <see cref="CustomInputField" /> (alters behavior).</remarks>
    public class ButtonStyle : GuiStyle
    {
        /// <summary>
        /// Needs an Image and a Button on the same object. All child TMP_Text take the skin's font
        /// color.
        /// </summary>
        protected override void ApplySkin()
        {
            var image = GetComponent<Image>();
            var button = GetComponent<Button>();
            var text = GetComponentsInChildren<TMPro.TMP_Text>();

            // SpriteSwap is needed so the skin's transition sprites take effect.
            button.transition = Selectable.Transition.SpriteSwap;
            button.targetGraphic = image;
            image.sprite = Skin.GetSprite();
            image.type = Image.Type.Sliced;
            button.spriteState = Skin.GetTransitions();

            foreach (var txt in text) txt.color = Skin.GetFontColor();
        }
    }
}
