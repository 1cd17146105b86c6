// Stand-in for the SuperBlur camera effect: nothing is drawn, so it only holds its settings.
using UnityEngine;

namespace SuperBlur
{
    public class SuperBlur : MonoBehaviour
    {
        public float interpolation;
    }
}
