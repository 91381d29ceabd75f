/*
 * Builds a rope from 2D hinge joints by cloning rope_Body, hinging each clone to the one before.
 * When end_Body is set, it is hinged to the last clone. Each frame the link positions are drawn
 * with this object's LineRenderer. A second LineRenderer on end_Body draws the tail. Init, called
 * from Awake, must run before GenerateRope, because hasEnd decides the link count and the drawing
 * layout. Clear and Reset destroy the clones and empty the list; Reset also reattaches both bodies
 * to root_Body.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rope system.
/// </summary>
public class RopeSystem : MonoBehaviour
{

    /// <summary>
    /// First link and the template every clone is copied from.
    /// </summary>
    public Rigidbody2D rope_Body;
    public Rigidbody2D end_Body;
    public Rigidbody2D root_Body;

    //How many links should our rope have?
    public int links = 6;

    //How much should the final link be offset?
    public float endOffset = 1;

    /// <summary>
    /// Holds rope_Body, then the clones in creation order, then end_Body when present.
    /// </summary>
    List<GameObject> link_List = new List<GameObject>();

    // LineRender component
    LineRenderer self_Lr;
    LineRenderer end_Lr;

    bool hasEnd = false;

    private void Awake()
    {
        Init();
    }
    public void Init()
    {
        self_Lr = GetComponent<LineRenderer>();
        hasEnd = end_Body != null;
        if (hasEnd)
        {
            end_Lr = end_Body.gameObject.GetComponent<LineRenderer>();
        }
    }
    void Start()
    {
        // Only logs; Start does not stop anything when links is 0.
        if (links == 0)
        {
            Debug.LogError("Links must exceed 0");
        }
    }

    public GameObject[] GenerateRope()
    {
        var last = rope_Body;
        // With links 6 and an end, links becomes 9 and 9 clones are made, giving 11 list entries.
        // Without an end, links becomes 7 and 6 clones are made, giving 7 entries.
        links = links + (hasEnd ? 3 : 1);
        var amt = hasEnd ? links : links - 1;

        link_List.Add(rope_Body.gameObject);

        for (int i = 0; i < amt; i++)
        {
            // Unity names a copy after its source with "(Clone)" appended; Clear and Reset look
            // for that name.
            var link = Instantiate(rope_Body.gameObject, transform);
            link_List.Add(link);
            var hingeJoint = link.GetComponent<HingeJoint2D>();
            hingeJoint.connectedBody = last;
            last = link.GetComponent<Rigidbody2D>();
        }

        if (hasEnd)
        {
            var endJoint = end_Body.GetComponent<HingeJoint2D>();
            endJoint.connectedBody = last;
            link_List.Add(end_Body.gameObject);
        }
        return link_List.ToArray();
    }
    public void Clear()
    {
        foreach (var item in link_List)
        {

            // Only clones of a template named Link are destroyed; rope_Body and end_Body stay.
            if (item.name == "Link(Clone)")
            {

                Destroy(item);
            }
        }
        // Zero links stops Update from calling RenderLine.
        links = 0;
        var lr = GetComponent<LineRenderer>();
        lr.positionCount = 0;
        link_List.Clear();
    }
    public void Reset()
    {
        foreach (var item in link_List)
        {
            if (item.name == "Link(Clone)")
            {
                Destroy(item);
            }
        }

        GetComponent<LineRenderer>().positionCount = 0;
        links = 10;
        link_List.Clear();
        // Puts both bodies back on root_Body, since the clones they were hinged to are destroyed.
        rope_Body.GetComponent<HingeJoint2D>().connectedBody = root_Body;
        if (hasEnd) end_Body.GetComponent<HingeJoint2D>().connectedBody = root_Body;
        rope_Body.GetComponent<RectTransform>().localPosition = Vector3.zero;
        if (hasEnd) end_Body.GetComponent<RectTransform>().localPosition = Vector3.zero;
        self_Lr.transform.localPosition = Vector3.zero;
        if (hasEnd) end_Lr.transform.localPosition = Vector3.zero;
        if (hasEnd) end_Lr.material.SetTextureScale("_MainTex", new Vector2(0, 0));
    }
    void Update()
    {
        //Render a new line only if we have any links that we have placed.
        if (links > 0 && link_List.Count > 0)
        {
            RenderLine();

        }
    }

    /// <summary>
    /// Example with an end, links 9: self_Lr positions 0 to 7 come from entries 0 to 7, and
    /// position 8 repeats entry 7. end_Lr draws entries 6, 7 and 8.
    /// </summary>
    void RenderLine()
    {
        // End drawing at the final link.
        self_Lr.positionCount = links;

        //Drop the final link from the loop if we want 'End' to exist.
        for (int i = 0; i < links - 1; i++)
        {
            self_Lr.SetPosition(i, link_List[i].transform.position);
        }

        if (hasEnd)
        {
            end_Lr.positionCount = 3;

            Vector3 end = link_List[links - 1].transform.position;
            // Scales the world-space y of the last point by endOffset.
            end.y = end.y * endOffset;

            end_Lr.SetPosition(0, link_List[links - 3].transform.position);
            end_Lr.SetPosition(1, link_List[links - 2].transform.position);
            end_Lr.SetPosition(2, end);

            self_Lr.SetPosition(links - 1, link_List[links - 2].transform.position);


            end_Lr.material.SetTextureScale("_MainTex", new Vector2(1, 1));
        }
        else
        {
            self_Lr.SetPosition(links - 1, link_List[links - 1].transform.position);
        }
        // Tiles the texture once per position along the line.
        self_Lr.material.SetTextureScale("_MainTex", new Vector2(links, 1));
    }

}
