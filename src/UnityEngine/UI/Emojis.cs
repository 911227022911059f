/*
 * Holds an array of emoji sprites assigned in the Inspector.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class Emojis : MonoBehaviour
    {
        public Sprite[] emojis;
    }
}
