using TMPro;
using UnityEngine.UI;

namespace Utilities.GUI
{
    /// <inheritdoc />
    /// <summary>
    ///     Handles slider themes.
    ///     <para></para>
    ///     <para></para>Used for any sliders in the game.
    ///     <para></para>
    ///     <para></para>Turn:
    ///     <br />ApplySkin: Gets the <c>Slider</c>, <c>Image[]</c>, and <c>TMP_Text[]</c> components, then sets everything that
    ///     is needed.
    /// </summary>
    /// <remarks>See also: <see cref="GuiStyle" /> (base), <see cref="StyleData" /> (data)
    /// <para></para><see cref="DropdownStyle" /> (similar), <see cref="ButtonStyle" /> (same), <see cref="InputFieldStyle" />
    /// (same), <see cref="ToggleStyle" /> (same), <see cref="CustomInputField" /> (alters behavior).</remarks>
    public class SliderStyle : GuiStyle
    {
        /// <summary>
        /// Relies on child Image order: [0] background, [1] fill, [2] handle. The handle is the
        /// transition target.
        /// </summary>
        protected override void ApplySkin()
        {
            var slider = GetComponent<Slider>();
            var image = GetComponentsInChildren<Image>();
            var text = GetComponentsInChildren<TMP_Text>();

            slider.transition = Selectable.Transition.SpriteSwap;
            slider.targetGraphic = image[2];

            // The skin's other sprites need at least 2 entries, for the background and the fill.
            var sprites = Skin.GetOther();
            image[0].sprite = sprites[0];
            image[0].type = Image.Type.Sliced;
            image[1].sprite = sprites[1];
            image[1].type = Image.Type.Sliced;
            image[2].sprite = Skin.GetSprite();
            image[2].type = Image.Type.Sliced;

            slider.spriteState = Skin.GetTransitions();

            foreach (var txt in text) txt.color = Skin.GetFontColor();
        }
    }
}
