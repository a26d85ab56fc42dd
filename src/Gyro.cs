/*
 * Each frame turns this transform to follow the gyroscope attitude, rotated 270° about X with its
 * X and Y angles negated; Pointer reads the static orientation.
 */
using UnityEngine;

public class Gyro : MonoBehaviour {
    public Transform video;
    public static int orientation=1;

    void Start() {
        Input.gyro.enabled = true;
    }

    void Update() {
         transform.localRotation = Quaternion.Euler(270, 0, 0) * Input.gyro.attitude;
         transform.localRotation = Quaternion.Euler(-transform.localRotation.eulerAngles.x, -transform.localRotation.eulerAngles.y, transform.localRotation.eulerAngles.z);
    }
}
