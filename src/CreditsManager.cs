/*
 * Scrolls credit rows up the screen from a tab-separated text asset, then goes back to the title
 * menu. Start splits each text line into a format field and its display cells. Update moves the
 * shared y offset upward each frame. OnGUI draws one row per parsed line below that offset and
 * loads the title menu once every row has passed the top.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditsManager : MonoBehaviour
{
    struct Line
    {
        public string format;
        public List<string> line;
    }

    public TextAsset text;
    public GUISkin skin;

    List<Line> lines = new List<Line>();

    float y = Screen.height;

    // Use this for initialization
    void Start()
    {
        string str = text.text;

        List<string> lst = new List<string>(str.Split('\n'));

        foreach(string s in lst)
        {
            string[] split = s.Split('\t');

            Line line = new Line();
            // The first tab field holds the format keywords and is then removed from the cells, so
            // line[0] is the first cell shown.
            line.format = split[0];
            line.line = new List<string>(split);
            line.line.RemoveAt(0);

            lines.Add(line);
        }


    }

    // Update is called once per frame
    void Update()
    {
        // Scrolls at a tenth of the screen height per second whatever the frame rate, so a
        // 720-pixel screen moves 72 pixels a second.
        y -= 0.1f * Screen.height * Time.deltaTime;
    }

    void OnGUI()
    {
        float screenwidth = Screen.width;
        float screenheight = Screen.height;

        int i = 0;

        GUI.skin = skin;
        GUI.depth = 15;

        float res = Screen.height / 1280.0f;

        GUIStyle style = skin.GetStyle("credits");
        // The font scales with screen height against 1280: at 720 pixels res is 0.5625 and the
        // font size is 18.
        style.fontSize = (int)(32.0f * res);

        foreach (Line l in lines)
        {
            // An empty text line is a blank row.
            string m = l.line.Count > 0 ? l.line[0] : "";



            style.normal.textColor = Color.white;
            if (l.format.Contains("title"))
            {
                style.normal.textColor = Color.yellow;
                m = MasterManager.Get().globalLocalization.GetLine(l.line[0]);
            }

            if (l.format.Contains("link"))
            {
                style.normal.textColor = Color.cyan;
            }

            Utils.OutlinedLabel(new Rect(0, y + i * screenheight * 0.05f, screenwidth, screenheight * 0.05f), m, style);

            i += 1;
        }

        // Each row is 5% of the screen height, so the block ends at y + count * 0.05 * height. The
        // load is skipped while the game is already in the loading state.
        if (y + (lines.Count * screenheight * 0.05f) < 0 && GameManager.GetGameState() != GameManager.GameState.Loading)
        {
            SaveLoadManager.Get().LoadLevel("titleMenu");
        }
    }
}
