using UnityEngine;

// ReSharper disable InconsistentNaming

namespace Utilities.GUI
{
    /// <summary>
    /// Base for themed widgets. The skin is applied once in Awake, so changing Skin later has no
    /// effect until the object is recreated.
    /// </summary>
    public abstract class GuiStyle : MonoBehaviour
    {
        /// <summary>
        ///     Assigns components to existing values. Otherwise abstract.
        ///     <para></para>
        ///     <para></para>Used for individual styles, needs to be overridden.
        /// </summary>
        protected abstract void ApplySkin();

        /// <summary>
        /// Must be assigned in the inspector; ApplySkin reads it without checking for null.
        /// </summary>
        [SerializeField] protected StyleData Skin;

        private void Awake()
        {
            ApplySkin();
        }
    }
}
