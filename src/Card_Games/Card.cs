/*
 * Shows a card's face only when the local player owns it or it has been revealed, and its back
 * otherwise. Every change to either flag refreshes the sprite.
 */
using UnityEngine;

namespace Card_Games
{
    public class Card : MonoBehaviour
    {
        [SerializeField] private Sprite _back;
        [SerializeField] private Sprite[] _faces;

        private SpriteRenderer _renderer;
        private bool _isOwner;
        private bool _revealed;

        public ESuit Suit;
        public EValue Value;
        public int Uid;

        public bool IsOwner
        {
            get => _isOwner;
            set
            {
                _isOwner = value;
                UpdateSprite();
            }
        }

        private void Awake()
        {
            _renderer = GetComponent<SpriteRenderer>();
        }

        private void UpdateSprite()
        {
            _renderer.sprite = _isOwner || _revealed ? GetSprite() : _back;
        }

        public void Reveal()
        {
            _revealed = true;
            UpdateSprite();
        }

        public void Move(Vector2 offset, int rotation, Vector2 origin, bool reveal)
        {
            transform.position = origin + offset;
            transform.rotation = Quaternion.Euler(0, 0, rotation);
            // Revealing is one-way: a false reveal never hides a card already shown.
            _revealed |= reveal;
            UpdateSprite();
        }

        public void SetOrder(int order)
        {
            _renderer.sortingOrder = order;
        }

        public Sprite GetSprite()
        {
            // Faces come in groups of 54 per theme, chosen by the saved Card Theme setting. Theme
            // 1, suit 2, value 5 gives 54 + 31 = 85, and any joker takes slot 52 of its theme.
            return _faces[PlayerPrefs.GetInt("Card Theme", 0) * 54 +
                          (Suit == ESuit.Jokers ? 52 : (int) Suit * 13 + (int) Value)];
        }

        public void Remove()
        {
            Destroy(gameObject);
        }
    }
}
