/*
 * Turns its object around its local Y axis by speed times TimeManager.deltaTime each frame while
 * the game manager has a player; SetRotation snaps it to a given orientation.
 */
using UnityEngine;

public class LocalModeCameraRotator : Singleton<LocalModeCameraRotator>
{
    public float speed = 90.0f;

    void Update()
    {
        if(Singleton<GameManager>.self.player)
            transform.Rotate(0.0f, speed * TimeManager.deltaTime, 0.0f);
    }

    public void SetRotation(Quaternion rotation)
    {
        transform.rotation = rotation;
    }
}
