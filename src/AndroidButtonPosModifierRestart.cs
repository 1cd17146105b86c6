using UnityEngine;
using UnityEngine.UI;

public class AndroidButtonPosModifierRestart : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {
        // Only y is zeroed; x and z keep their scene values.
        transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
    }
}
