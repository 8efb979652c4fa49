/*
 * Callback type that receives a sensor and the other object it detected.
 */
using UnityEngine;

public delegate void DetectedHandler(Sensor sensor, GameObject other);
