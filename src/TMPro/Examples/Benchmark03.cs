/*
 * Start spawns NumberOfNPC yellow "@" labels, all at the world origin. It uses TextMeshPro
 * components when SpawnType is 0 and legacy TextMesh with TheFont otherwise, so the two text
 * renderers can be compared under the same load.
 */
using TMPro;
using UnityEngine;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        public int SpawnType = 0;
        public int NumberOfNPC = 12;
        public Font TheFont;

        void Awake ()
        {

        }

        // Use this for initialization
        void Start()
        {
            for (int i = 0; i < NumberOfNPC; i++)
            {
                // Any nonzero SpawnType takes the TextMesh branch.
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro tm = go.AddComponent<TextMeshPro>();
                    tm.alignment = TextAlignmentOptions.Center;
                    tm.fontSize = 96;
                    tm.text = "@";
                    tm.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMesh tm = go.AddComponent<TextMesh>();
                    // A TextMesh draws with its renderer's material, so the font's material is
                    // assigned to make the glyphs come from TheFont; TheFont must therefore be set
                    // for this branch.
                    tm.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    tm.font = TheFont;
                    tm.anchor = TextAnchor.MiddleCenter;
                    tm.fontSize = 96;
                    tm.color = new Color32(255, 255, 0, 255);
                    tm.text = "@";
                }
            }
        }
    }
}
