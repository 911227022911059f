/*
 * Draws tournament-bracket connector lines as UI bars cloned from seed. Test_Make clears the old
 * children, then links the left rounds 16→8→4→2, the mirrored right rounds, and finally both
 * finals to the winner cell. Each bar is 20 thick and placed by choosing its pivot, so it grows
 * away from the cell it starts at. The shared flip field must be set before each CreatePath call,
 * because it decides whether bars extend right or left.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestMatchPathMaker : MonoBehaviour
{
    public GameObject seed;
    public Transform cellRoot16;
    public Transform cellRoot8;
    public Transform cellRoot4;
    public Transform cellRoot2;

    public Transform cellRoot16R;
    public Transform cellRoot8R;
    public Transform cellRoot4R;
    public Transform cellRoot2R;

    public Transform cellWiner;
    /// <summary>
    /// False for the left half (bars extend rightward), true for the mirrored right half (bars
    /// extend leftward).
    /// </summary>
    bool flip;

    public void Test_Make()
    {
        //先删除
        var count = transform.childCount;
        // Deleting from the last index down keeps the remaining indices valid while children are
        // removed.
        for (int i = count - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        flip = false;
        CreatePath(cellRoot16, cellRoot8, "PL16in8");
        CreatePath(cellRoot8, cellRoot4, "PL8in4");
        CreatePath(cellRoot4, cellRoot2, "PL4in2");

        flip = true;
        CreatePath(cellRoot16R, cellRoot8R, "PR16in8");
        CreatePath(cellRoot8R, cellRoot4R, "PR8in4");
        CreatePath(cellRoot4R, cellRoot2R, "PR4in2");

        // Only the first child of each final root is joined to the winner.
        CreatePathWiner(cellRoot2,cellRoot2R,cellWiner,"PWiner");
    }

    /// <summary>
    /// Builds a horizontal bar from the left final and one from the right final, each reaching the
    /// winner's x plus 10, and a vertical bar at the winner's x. The vertical bar's pivot is at its
    /// bottom, so it rises from the right final's height by the left final's vertical gap; this
    /// assumes the winner sits above both finals at equal height.
    /// </summary>
    void CreatePathWiner(Transform rootL, Transform rootR,Transform winer, string name)
    {
        var cella = rootL.GetChild(0).GetComponent<RectTransform>();
        var cellb = rootR.GetChild(0).GetComponent<RectTransform>();
        var cellc = winer.gameObject.GetComponent<RectTransform>();
        var width = Mathf.Abs(cella.position.x - cellc.position.x);
        var go = Instantiate(seed, transform);
        var rt = go.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(width + 10, 20);
        rt.pivot = new Vector2(0, 0.5f);
        rt.position = cella.position;
        rt.name = name + "L";

        width = Mathf.Abs(cellb.position.x - cellc.position.x);
        go = Instantiate(seed, transform);
        rt = go.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(width + 10, 20);
        rt.pivot = new Vector2(1, 0.5f);
        rt.position = cellb.position;
        rt.name = name + "R";

        go = Instantiate(seed, transform);
        var rtC = go.GetComponent<RectTransform>();
        var height = Mathf.Abs(cella.position.y - cellc.position.y);
        rtC.sizeDelta = new Vector2(20, height + 10);
        rtC.pivot = new Vector2(0.5f, 0);
        // rt is the right bar here, and width is its span, so moving left by width lands on the
        // winner's x.
        rtC.position = rt.position + Vector3.left * width;
        rtC.name = name + "C";
    }

    void CreatePath(Transform rootL, Transform rootR, string name)
    {
        // The horizontal gap is measured between the first cells of the two rounds only, so every
        // cell in a round is assumed to share that x.
        var width = Mathf.Abs(rootL.GetChild(0).position.x - rootR.GetChild(0).position.x);
        for (int i = 0; i < rootL.childCount; i++)
        {
            var go = Instantiate(seed, transform);
            var rt = go.GetComponent<RectTransform>();
            // Each half bar spans half the gap plus 10; with a gap of 200 it is 110 long, and the
            // vertical bar sits at 100.
            rt.sizeDelta = new Vector2(width * 0.5f + 10, 20);
            rt.pivot = new Vector2(flip ? 1 : 0, 0.5f);
            rt.position = rootL.GetChild(i).position;
            rt.name = name + i + "_0";

            go = Instantiate(seed, transform);
            var rt2 = go.GetComponent<RectTransform>();
            // Source cells 0 and 1 feed target 0, and cells 2 and 3 feed target 1, so integer
            // division by 2 picks the target.
            var height = Mathf.Abs(rt.position.y - rootR.GetChild(i / 2).position.y);
            rt2.sizeDelta = new Vector2(20, height + 10);
            // Even cells get a top pivot so their bar hangs down to the target, and odd cells a
            // bottom pivot so it rises; this assumes each target lies between its two sources.
            rt2.pivot = new Vector2(0.5f, i % 2 == 0 ? 1 : 0);
            rt2.position = rt.position + (flip ? Vector3.left : Vector3.right) * width * 0.5f;
            rt2.name = name + i + "_1";
        }

        for (int i = 0; i < rootR.childCount; i++)
        {
            var go = Instantiate(seed, transform);
            var rt = go.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(width * 0.5f + 10, 20);
            rt.pivot = new Vector2(flip ? 0 : 1, 0.5f);
            rt.position = rootR.GetChild(i).position;
            // Target bars are named with i*2, so the 8-cell round yields names ending 0, 2, 4 and
            // so on.
            rt.name = name + i*2;
        }
    }
}
