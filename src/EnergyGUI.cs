using UnityEngine;

/// <summary>
/// Flies toward a point 20 px inside the top-left corner of the screen, moving speed units per
/// frame, and credits its Value to Collector when destroyed.
/// </summary>
public class EnergyGUI : MonoBehaviour
{
    //start at one every time;
    protected int Value;

    //obj will adapt size when value is change
    public static float ScaleFactor = 0.1f;
    protected EnergyCollector Collector;

    protected Vector3 goal;

    protected float speed = 6;

    protected float arriveDistance = 3;

    // Camera.main may not be read while the component is being constructed, so the goal is set here.
    void Awake()
    {
        goal = new Vector3(20, Camera.main.pixelHeight - 20, 0);
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 dir = Camera.main.ScreenToWorldPoint(goal) - transform.position;
        transform.Translate(dir.normalized * speed);

        Debug.DrawLine(transform.position, Camera.main.ScreenToWorldPoint(goal), Color.white);

        // Arriving within arriveDistance destroys it; OnDestroy then calls Collector, so SetValue
        // must have been called first.
        if (Vector3.Distance(transform.position, Camera.main.ScreenToWorldPoint(goal)) < arriveDistance)
        {
            Destroy(gameObject);
        }
    }

    public void SetValue(int value, EnergyCollector collector)
    {
        Value = value;
        Collector = collector;
        transform.localScale = Vector3.one * Value * ScaleFactor;
    }

    void OnDestroy()
    {
        Collector.GetEnergy(Value);
    }
}
