/*
 * Fades a TextMeshPro UI label out over its lifespan, pushing it down each frame, then destroys
 * its GameObject once the lifespan has passed.
 */
using TMPro;
using UnityEngine;

public class TextFader : MonoBehaviour
{
    public float lifespan = 4f;

    private float timeSinceBirth;

    void Update()
    {
        if (timeSinceBirth > lifespan)
        {
            Destroy(gameObject);
            return;
        }

        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        Color final = text.color;
        // At half the lifespan, alpha is 1 - 0.5^1.5, about 0.65.
        final.a = 1 - Mathf.Pow(timeSinceBirth / lifespan, 1.5f);
        text.color = final;

        // The drop is per frame and grows with the cube of progress. At half the lifespan it is 20
        // × 0.125 = 2.5 units.
        float drop = Mathf.Pow(timeSinceBirth / lifespan, 3f) * 20;
        transform.position = transform.position - new Vector3(0, drop, 0);
        timeSinceBirth += Time.deltaTime;
    }
}
