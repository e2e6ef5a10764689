/*
 * Cycles an Image through Frames at Fps frames per second using Time.time; e.g. 4 frames at 2 Fps
 * loop every 2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utilities
{
    public class Gif : MonoBehaviour
    {
        public Sprite[] Frames;
        private Image _image;
        public float Fps;
        private float _delta;

        private void Start()
        {
            _image = GetComponent<Image>();
            _delta = Frames.Length / Fps;
        }

        private void Update()
        {
            _delta = Frames.Length / Fps;
            _image.sprite = Frames[(int) (Time.time % _delta * Fps)];
        }
    }
}
