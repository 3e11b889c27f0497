/*
 * Self-removing popup: on Start it writes the combo count, colors it, punches its scale and
 * destroys its object one second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboText : MonoBehaviour
{
    public float Duration = 1.0f;
    public int ComboCount = 1;

    private Text TextComponent;

    private float deltaTime = 0.0f;
    private Color color;

    void Start()
    {
        TextComponent = GetComponent<Text>();
        color = TextComponent.color;

        TextComponent.text = ComboCount + " Combo!";

        // A count of 1 is green, 2 is yellow and above 3 is red; a count of 3 keeps the text's own
        // color.
        if (ComboCount == 1)
        {
            TextComponent.color = Color.green;
        }
        else if (ComboCount == 2)
        {
            TextComponent.color = Color.yellow;
        }
        else if (ComboCount > 3)
        {
            TextComponent.color = Color.red;
        }

        iTween.PunchScale(this.gameObject, new Vector3(1.3f, 1.3f, 1.3f), 1.0f);

        Invoke("DestroyGameObject", 1f);
    }

    void DestroyGameObject()
    {
        Destroy(this.gameObject);
    }
}
