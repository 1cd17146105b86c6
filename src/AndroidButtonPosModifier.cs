using UnityEngine;
using UnityEngine.UI;

public class AndroidButtonPosModifier : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {
        // Only x is zeroed; y and z keep their scene values.
        transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
    }
}
