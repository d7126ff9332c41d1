/*
 * Runs one planet's charge, where PlanetEnergy below zero means dead and zero or above means
 * generating. While Alive, FixedUpdate spawns orbs on a timer, lowers the shader intensity as
 * charge rises and grows the foliage. Otherwise it shows full intensity, or a flash ramp, and
 * shrinks the foliage. Player orbs reach AddEnergyToPlanet, which updates gravity or orbit via
 * SetGravity and messages every registered ChargedPlanetCondition.
 */
using UnityEngine;

public class EnergyGenerator : MonoBehaviour
{

    public float TimeToGenerate = 10;
    public int EnergyProduced = 10;
    public int MaxSurfaceEnergy = 5;
    public int PlanetEnergy = -10;
    public bool Alive;

    public int MaxPlanetEnergy = 20;
    public int MinPlanetEnergy = -10;
    public float Resistance = 1;
    public bool ConstrainSurfaceEnergy;

    public Color OnColor = new Color(255 / 255.0f, 238 / 255.0f, 141 / 255.0f);
    public Color OffColor = new Color(78 / 255.0f, 82 / 255.0f, 92 / 255.0f);
    private float Timer;
    public GameObject EnergyOrb;
    private int SurfaceEnergy;
    private float PlayerTimer;
    
    private GameObject EnergyLight;

    private Condition AliveCondition;

    public GameObject Halo;

    private bool foliageOn = true;
    public GameObject Foliage;
    public float FoliageScaleFactor = 0.1f;
    private Vector3 baseFoliageScale;
    private Vector3 foliageScaleVector;

    public bool PrintIntensity;

    public float IntensityFloor = 0.6f;

    private bool flashing;
    private float flashTimer = 0;
    private float flashInterval = 0.03f;

    public int Level2Threshold = 15;
    public int Level3Threshold = 30;

    protected Planet2D planet;
    public bool UseNewGravitySystem;

    public bool OrbitIfCharged;
    protected PathFollower orbit;
    
    public int getSurfaceEnergy()
    {
        return SurfaceEnergy;
    }

    /// <summary>
    /// Shared by all generators: foliage is animated only by the holder, or by anyone while it is
    /// null, and the holder releases it when its animation ends.
    /// </summary>
    public static EnergyGenerator MyTurn = null;
    // Use this for initialization
    void Start()
    {
        // Starts each generator at a random phase, so planets spawn orbs out of step.
        Timer = Random.value * TimeToGenerate;

        // OnMakeAlive reads this, so a Condition component must exist before that message arrives.
        AliveCondition = gameObject.GetComponent("Condition") as Condition;
        planet = gameObject.GetComponent<Planet2D>();
        orbit = gameObject.GetComponent<PathFollower>();

        if( OrbitIfCharged && orbit != null )
        {
            if( PlanetEnergy > 0 )
                orbit.enabled = true;
            else
                orbit.enabled = false;
        }
        if( Halo )
        {
            Halo.SetActive( false );
        }
        if( Foliage )
        {
            baseFoliageScale = Foliage.transform.localScale;
            // With FoliageScaleFactor 0.1, each FixedUpdate step adds or removes a tenth of the
            // base scale, so a full grow or shrink takes about ten steps.
            foliageScaleVector = baseFoliageScale * FoliageScaleFactor;
        }
        // Alive planets start at full charge with foliage shown. Others hide every foliage
        // renderer and light and start the foliage at zero scale.
        if (Foliage && Alive)
        {
            foliageOn = true;
            PlanetEnergy = MaxPlanetEnergy;
        }
        else if (Foliage)
        {
            MeshRenderer[] all = Foliage.GetComponentsInChildren<MeshRenderer>();
            foreach( MeshRenderer each in all )
            {
                each.enabled = false;
                Light[] lights = Foliage.GetComponentsInChildren<Light>( true );
                foreach( Light light in lights )
                {
                    light.enabled = false;
                }
            }
            Foliage.transform.localScale = Vector3.zero;
            foliageOn = false;
        }

        // Dead planets start at -10, whatever the inspector value.
        if (!Alive)
            PlanetEnergy = -10;
        if( IntensityFloor > 1.0f )
        {
            IntensityFloor = 1.0f;
        }
        else if( IntensityFloor < 0.0f )
        {
            IntensityFloor = 0.0f;
        }

        SetGravity();
    }

    /// <summary>
    /// With the new system and a Planet2D, charge picks a gravity level. With thresholds 15 and 30,
    /// -3 gives 0, 10 gives 1, 20 gives 2 and 30 gives 3. Otherwise an orbiting planet moves only
    /// when charge is above zero.
    /// </summary>
    private void SetGravity()
    {
        if( UseNewGravitySystem && (planet != null) )
        {
            if( PlanetEnergy < 0 )
            {
                planet.setGravLevel( 0 );
            }
            else if( PlanetEnergy < Level2Threshold )
            {
                planet.setGravLevel( 1 );
            }
            else if( PlanetEnergy < Level3Threshold )
            {
                planet.setGravLevel( 2 );
            }
            else
            {
                planet.setGravLevel( 3 );
            }
        }
        else
        {
            if( OrbitIfCharged && orbit != null )
            {
                if( PlanetEnergy > 0 )
                    orbit.enabled = true;
                else
                    orbit.enabled = false;
            }
        }
    }

	/// <summary>
	/// Acts only when AliveCondition is met. Foliage renderers turn on here, while scale and lights
	/// come back through the growth in FixedUpdate.
	/// </summary>
	public void OnMakeAlive()
	{
        if (AliveCondition.isMet())
		{
			Alive = true;
            PlanetEnergy = MaxPlanetEnergy;
			if(Foliage) 
		    {
                MeshRenderer[] all = Foliage.GetComponentsInChildren<MeshRenderer>();
                foreach( MeshRenderer each in all )
                {
                    each.enabled = true;
                }
            }
		}
	}
	
    void FixedUpdate()
    {
        if (Alive)
        {
            Timer += Time.deltaTime;
            if (Timer >= TimeToGenerate)
            {
                Timer = 0;
                GenerateEnergy();
            }

            // Higher charge lowers intensity. With charge 10, maximum 20, Resistance 1 and
            // PlayerTimer 0, t is 11/20 = 0.55, and scaled is 0.45 times the floor 0.6, about
            // 0.27.
            float t = (PlanetEnergy * Resistance + (Resistance - PlayerTimer)) / (MaxPlanetEnergy * Resistance);
            float scaled = 1.0f - t;

            scaled *= IntensityFloor;

            renderer.material.SetFloat("_Intensity", scaled );

            if (Foliage && !foliageOn)
            {
                if (MyTurn == this || MyTurn == null)
                {
                    MyTurn = this;
                    // Foliage that is off screen snaps to full size at once instead of growing.
                    if (renderer.isVisible)
                    {
                        Foliage.transform.localScale += foliageScaleVector;
                        if (Foliage.transform.localScale.x > baseFoliageScale.x)
                        {
                            Foliage.transform.localScale = baseFoliageScale;

                            foliageOn = true;
                            MyTurn = null;
                            Light[] lights = Foliage.GetComponentsInChildren<Light>( true );
                            foreach( Light each in lights )
                            {
                                each.enabled = true;
                            }
                        }
                    }
                    else
                    {
                        Foliage.transform.localScale = baseFoliageScale;
                        foliageOn = true;
                        MyTurn = null;
                        Light[] lights = Foliage.GetComponentsInChildren<Light>( true );
                        foreach( Light each in lights )
                        {
                            each.enabled = true;
                        }
                    }
                }
            }
        }
        else
        {
            // After a partial charge sets flashing, intensity ramps from 0 to 1 in steps of 0.03,
            // about 34 fixed steps, then holds at 1.
            if (!flashing)
            {
                renderer.material.SetFloat("_Intensity", 1);
            }
            else
            {
                renderer.material.SetFloat("_Intensity", flashTimer);
                flashTimer += flashInterval;
                if (flashTimer >= 1.0f)
                {
                    flashTimer = 0.0f;
                    flashing = false;
                }
            }

            if (Foliage && foliageOn)
            {
                if (MyTurn == this || MyTurn == null)
                {
                    MyTurn = this;
                    Foliage.transform.localScale -= foliageScaleVector;
                    // Shrinks until the x scale passes zero, then sets the scale to zero and
                    // releases MyTurn.
                    if (Foliage.transform.localScale.x < 0)
                    {
                        Foliage.transform.localScale = Vector3.zero;
                        foliageOn = false;
                        MyTurn = null;
                    }
                }
			}
        }
    }

    private void GenerateEnergy()
    {
        // The surface cap applies only with ConstrainSurfaceEnergy. SurfaceEnergy changes only
        // through ChangeSurfaceEnergy.
        if(!ConstrainSurfaceEnergy || (SurfaceEnergy < MaxSurfaceEnergy && ConstrainSurfaceEnergy))
        {
            if (EnergyOrb != null)
            {
                // Places the orb in a random direction in the y-z plane, half the planet's z scale
                // plus one from its centre. A scale of 10 puts the orb 6 units out, parented to
                // the planet.
                Vector3 pos = new Vector3(0, Random.value*2-1, Random.value*2-1);
                pos.Normalize();
                pos *= transform.lossyScale.z/2+1;
                GameObject energyObj = Instantiate(EnergyOrb) as GameObject;
                energyObj.transform.position = pos + transform.position;
                energyObj.transform.parent = transform;
                
                Energy energy = energyObj.GetComponent("Energy") as Energy;
                if (energy)
                {
                    energy.SetValue(EnergyProduced);
                }
            }
        }
    }
    
    public bool AddEnergyToPlanet(int amount, bool playerGenesis=false)
    {
        // Only player orbs count, and under the old system only while the planet is dead. The
        // return value says whether the amount was taken.
        if (playerGenesis && (PlanetEnergy < 0 || UseNewGravitySystem) )
        {
            PlanetEnergy += amount;
            // Under the old system, reaching zero jumps straight to MaxPlanetEnergy: -6 plus 10
            // gives 20, while -10 plus 4 leaves -6 and starts a flash. The new system adds freely
            // and always flashes.
            if (PlanetEnergy >= 0 && !UseNewGravitySystem)
            {
                PlanetEnergy = MaxPlanetEnergy;
            }
            else
            {
                flashing = true;
            }
            
            SetGravity();

            // Each registered condition gets OnChargePlanet or OnDeadPlanet with this planet, and
            // it acts only if it is that planet.
            foreach (GameObject cond in ChargedPlanetCondition.Registered)
            {
                cond.SendMessage(isGenerating() ? "OnChargePlanet" : "OnDeadPlanet", gameObject, SendMessageOptions.DontRequireReceiver);
            }

            return true;
        }
        return false;
    }

    public bool isGenerating()
    {
        return PlanetEnergy >= 0;
    }

    public void ChangeSurfaceEnergy(int amount)
    {
        SurfaceEnergy += amount;
    }

    void OnCollisionStay(Collision collision)
    {
    }
}
