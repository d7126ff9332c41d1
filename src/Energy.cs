using UnityEngine;

/// <summary>
/// An orb whose Value drops by one every DispersalRate seconds and is destroyed at zero; its world
/// size is always Value * ScaleFactor.
/// </summary>
public class Energy : MonoBehaviour
{
    //start at one every time;
    private int Value = 1;

    //obj will adapt size when value is change
    public static float ScaleFactor = 0.1f;

    private float DispersalTimer;
    public float DispersalRate = 0.75f;
    public int MaxEnergies = 100;
    public bool OnPlanet;

    protected EnergyGenerator CurrentGenerator;

    protected bool playerGenesis = false;
    public EnergyGUI energyGUI;

    public EnergyGenerator getCurrentGenerator()
    {
        return CurrentGenerator;
    }
	// Use this for initialization
	void Start()
    {
        // Detaching before scaling makes localScale the world scale, and reattaching keeps it;
        // Value 10 gives size 1 whatever the parent's scale.
        Transform parent = transform.parent;

        //stick to immobile parents
        //set parent to null
        transform.parent = null;
        transform.localScale = Vector3.one * Value * ScaleFactor;
        transform.parent = parent;

        SpaceObject.Energies.Add(this);
    }
    public void SetPlayer()
    {
        playerGenesis = true;  
    }
    void FixedUpdate()
    {
        // Drops the oldest entries from the shared list down to MaxEnergies; the orbs themselves
        // are not destroyed here.
        while (SpaceObject.Energies.Count > MaxEnergies)
        {
            SpaceObject.Energies.RemoveAt(0);
        }
        DispersalTimer += Time.deltaTime;
        if (DispersalTimer >= DispersalRate)
        {
            DispersalTimer = 0;
            Value--;
            // A default orb (Value 1) lasts one DispersalRate interval, 0.75 s.
            if (Value <= 0)
            {
                Destroy(gameObject);
                return;
            }
            //needed to stop bug from changing the overall scale from size change
            Transform parent = transform.parent;

            //stick to immobile parents
            //set parent to null
            transform.parent = null;
            transform.localScale = Vector3.one * Value * ScaleFactor;
            transform.parent = parent;
        }
    }
    void faceMovement()
    {
        Vector3 motion = rigidbody.velocity;
        
        if (motion != Vector3.zero)
        {
            //down is 'forward when coming out of basic enenergy generation, so thats our pointer thats going backwards
            transform.rotation = Quaternion.LookRotation(motion * -1);
        }
    }
    public void SetValue(int value)
    {
        Value = value;

        Transform parent = transform.parent;

        //stick to immobile parents
        //set parent to null
        transform.parent = null;
        transform.localScale = Vector3.one * Value * ScaleFactor;
        transform.parent = parent;
    }

    void OnCollisionEnter(Collision collision)
    {
        // A sun takes the whole Value. Destroy is deferred, so the later checks still run for this
        // same collision.
        Sun2D sun = collision.gameObject.GetComponent("Sun2D") as Sun2D;
        if (sun)
        {
            sun.AddEnergy( Value );
            Destroy(gameObject);	
        }
        
       Star star = collision.gameObject.GetComponent("Star") as Star;

        if (star)
        {
            Destroy(gameObject);
        }
        
        Planet2D planet = collision.gameObject.GetComponent("Planet2D") as Planet2D;
        if (planet)
        {
            Destroy(gameObject);
        }

        EnergyGenerator gen = collision.gameObject.GetComponent("EnergyGenerator") as EnergyGenerator;

        // The orb is taken in, so the surface count added here stays with the generator.
        if(gen)
        {
            gen.ChangeSurfaceEnergy( 1 );
            gen.AddEnergyToPlanet( Value, playerGenesis );
            Destroy(gameObject);
        }

        EnergyCollector collector = collision.gameObject.GetComponent("EnergyCollector") as EnergyCollector;

        // A natural orb flies to the HUD as an EnergyGUI, which credits the collector; a boost's own orbs stay.
        if (collector && energyGUI && !playerGenesis)
        {
            EnergyGUI gui = Instantiate(energyGUI) as EnergyGUI;
            gui.transform.position = transform.position;
            gui.SetValue(Value, collector);
            Destroy(gameObject);
        }
    }
    public void none(Collision collision)
    {
        Planet2D planet = collision.gameObject.GetComponent("Planet2D") as Planet2D;

        if (planet && !rigidbody.isKinematic)
        {
            transform.parent = null;
            OnPlanet = false;
        }
        EnergyGenerator gen = collision.gameObject.GetComponent("EnergyGenerator") as EnergyGenerator;

        if (gen && !rigidbody.isKinematic)
        {
            gen.ChangeSurfaceEnergy(-1);
            CurrentGenerator = null;
        }
    }

    /// <summary>
    /// Undoes the generator's surface count for this orb and leaves the shared list.
    /// </summary>
    public void OnDestroy()
    {
        // We're being destroyed, so remove the surface energy, if it exists
        if(CurrentGenerator)
        {
            CurrentGenerator.ChangeSurfaceEnergy(-1);
            CurrentGenerator = null;
        }
        SpaceObject.Energies.Remove(this);
    }
}
