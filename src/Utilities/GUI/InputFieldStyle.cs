using TMPro;
using UnityEngine.UI;

namespace Utilities.GUI
{
    /// <inheritdoc />
    /// <summary>
    ///     Handles input field (a form of user input, a search bar for instance) themes.
    ///     <para></para>
    ///     <para></para>Used for any fields in the game, this is a general-use script.
    ///     <para></para>
    ///     <para></para>Turn:
    ///     <br />ApplySkin: Gets the <c>Image</c>, <c>TMP_InputField</c>, and <c>TMP_Text[]</c> components, then sets
    ///     everything needed.
    /// </summary>
    /// <remarks>See also: <see cref="GuiStyle" /> (base), <see cref="StyleData" /> (data)
    /// <para></para><see cref="DropdownStyle" /> (similar), <see cref="ButtonStyle" /> (same), <see cref="SliderStyle" />
    /// (same), <see cref="ToggleStyle" /> (same), <see cref="CustomInputField" /> (alters behavior).</remarks>
    public class InputFieldStyle : GuiStyle
    {
        /// <summary>
        /// Relies on child order: text[0] is the placeholder and text[1] is the input text.
        /// </summary>
        protected override void ApplySkin()
        {
            var image = GetComponent<Image>();
            var inputField = GetComponent<TMP_InputField>();
            var text = GetComponentsInChildren<TMP_Text>();

            inputField.transition = Selectable.Transition.SpriteSwap;
            inputField.targetGraphic = image;
            image.sprite = Skin.GetSprite();
            image.type = Image.Type.Sliced;
            inputField.spriteState = Skin.GetTransitions();

            var placeholderColor = Skin.GetFontColor();
            // The placeholder uses the font color at 50% alpha so it reads as a hint.
            text[0].color = new UnityEngine.Color(placeholderColor.r, placeholderColor.g, placeholderColor.b, 0.5f);
            text[1].color = placeholderColor;
        }
    }
}
