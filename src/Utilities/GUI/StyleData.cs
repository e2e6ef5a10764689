using UnityEngine;
using UnityEngine.UI;

namespace Utilities.GUI
{
    /// <inheritdoc />
    /// <summary>
    ///     The general model of a <see cref="GuiStyle" />. Stores the sprites for a given skin.
    ///     <para></para>
    ///     <para></para>Turn:
    ///     <br />Setup: This class can be interacted with through Unity's Editor, via the project pane.
    ///     <br />
    ///     <para></para>Other: We also label this attribute as <see cref="CreateAssetMenuAttribute" />, to make creating new
    ///     skins within Unity easier.
    /// </summary>
    /// <remarks>See also: <see cref="GuiStyle" /> (base), <see cref="DropdownStyle" /> (derived), <see cref="ButtonStyle" />
    /// (derived), <see cref="InputFieldStyle" /> (derived), <see cref="SliderStyle" /> (derived), <see cref="ToggleStyle" />
    /// (derived).</remarks>
    [CreateAssetMenu]
    public class StyleData : ScriptableObject
    {
        /// <summary>
        /// Main sprite; the style scripts set it to Sliced, so it should have borders set.
        /// </summary>
        [SerializeField] private Sprite _sprite;
        [SerializeField] private SpriteState _transitions;
        [SerializeField] private Color _fontColor;
        [SerializeField] private Sprite[] _otherSprites;

        public Sprite GetSprite()
        {
            return _sprite;
        }

        public SpriteState GetTransitions()
        {
            return _transitions;
        }

        public Color GetFontColor()
        {
            return _fontColor;
        }

        /// <summary>
        /// Returns the stored array itself; each style indexes it by position, so the order matters
        /// per widget type.
        /// </summary>
        public Sprite[] GetOther()
        {
            return _otherSprites;
        }
    }
}
