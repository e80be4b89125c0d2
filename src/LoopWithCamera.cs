/*
 * Moves a tiled background sprite along with the camera in whole texture steps, so the tiling
 * looks unbroken while the sprite stays finite.
 */
using UnityEngine;

public class LoopWithCamera : MonoBehaviour {
    public Camera playerCam;
    public float startPositionY;

    void Update() {
        Vector2 spriteSizeInUnits = GetComponent<SpriteRenderer>().size;
        Vector2 textureSizeInUnits = GetComponent<SpriteRenderer>().sprite.textureRect.size / GetComponent<SpriteRenderer>().sprite.pixelsPerUnit;

        // Position snaps to the nearest texture multiple, e.g. a 10-unit texture and camera x of
        // 23 give 20; y never goes below startPositionY plus half the sprite height, keeping the
        // sprite's bottom edge at startPositionY.
        transform.position = new Vector3(
            Mathf.Round(playerCam.transform.position.x / textureSizeInUnits.x) * textureSizeInUnits.x,
            Mathf.Max(startPositionY + spriteSizeInUnits.y / 2f, Mathf.Round(playerCam.transform.position.y / textureSizeInUnits.y) * textureSizeInUnits.y),

            transform.position.z
        );
    }
}
