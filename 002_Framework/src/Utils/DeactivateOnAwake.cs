using UnityEngine;

namespace Framework.Utils
{
    /// <summary>
    /// Disables gameobjects on awake.
    /// </summary>
    public class DeactivateOnAwake : MonoBehaviour
    {
        private void Awake()
        {
            // Awake runs once, at first activation, so later activations stay on.
            gameObject.SetActive(false);
        }
    }
}
