/*
 * Skins a TMP_Dropdown on Awake from its StyleData. It sets the main Image and its sprite swaps,
 * the colour of every child text including inactive ones, the option item Toggle, and any child
 * Image named Template.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Utilities.GUI
{
    public class DropdownStyle : GuiStyle
    {
        private Toggle _item;

        protected override void ApplySkin()
        {
            var image = GetComponent<Image>();
            var dropdown = GetComponent<TMP_Dropdown>();
            // Passing true includes inactive children, so the hidden option list is styled too.
            var text = GetComponentsInChildren<TMP_Text>(true);
            var item = GetComponentInChildren<Toggle>(true);
            var itemImage = item.GetComponentInChildren<Image>(true);

            dropdown.transition = Selectable.Transition.SpriteSwap;
            dropdown.targetGraphic = image;
            image.sprite = Skin.GetSprite();
            image.type = Image.Type.Sliced;
            dropdown.spriteState = Skin.GetTransitions();

            // Expects at least five extra sprites: 0 is the item's normal sprite, 1 to 3 its
            // highlighted/selected, pressed and disabled states, and 4 the Template background.
            var altSprites = Skin.GetOther();
            var itemTransitions = new SpriteState
            {
                highlightedSprite = altSprites[1],
                selectedSprite = altSprites[1],
                pressedSprite = altSprites[2],
                disabledSprite = altSprites[3]
            };

            itemImage.type = Image.Type.Sliced;
            itemImage.sprite = altSprites[0];
            item.transition = Selectable.Transition.SpriteSwap;
            item.spriteState = itemTransitions;

            foreach (var txt in text) txt.color = Skin.GetFontColor();

            var components = GetComponentsInChildren<Image>(true);

            foreach (var component in components)
                if (component.name == "Template")
                    component.sprite = altSprites[4];
        }
    }
}
