/*
 * Drives a falling column of three gems. inicializar creates bottom, middle and top gems as
 * children one unit apart, and Update lowers the whole column each frame at speed units per
 * second, plus the extra drop speed once Caer runs. Mover takes one command at a time and ignores
 * it during a sideways move or after a drop starts. Sideways moves keep a column index posx in 0
 * to 5 and step the piece toward a target x; posy is the row rounded from the current y.
 */
using UnityEngine;

public class Pieza : MonoBehaviour {
    
    /// <summary>
    /// Command codes for Mover.
    /// </summary>
    public const int IZQUIERDA = 1;
    public const int DERECHA = 2;
    public const int BAJAR = 3;
    public const int ROTAR = 4;
    public const int CAER = 5;

    public GameObject gema1;
    public GameObject gema2;
    public GameObject gema3;
    public GameObject gema4;
    public GameObject gema5;
    public GameObject gema6;

    /// <summary>
    /// Gem objects by slot; Rotar reassigns them so each name matches its vertical place.
    /// </summary>
    private GameObject gemUp;
    private GameObject gemDown;
    private GameObject gemMid;
    /// <summary>
    /// posx starts at 3 and is limited to 0..5 by Izquierda and Derecha; posy is recomputed by
    /// CalcularPosY.
    /// </summary>
    private int posx;
    private int posy;
    /// <summary>
    /// World x the current sideways move ends at.
    /// </summary>
    private float destino;
    private bool isMoving = false;
    /// <summary>
    /// True when the current sideways move goes left.
    /// </summary>
    private bool izquierda = false;
    /// <summary>
    /// Drop speed set by Caer; nonzero makes Update lower the piece twice per frame and Mover
    /// ignore commands. Nothing in this class resets it.
    /// </summary>
    private float cayendo = 0;
    public float speed = 0.5f;
    public float speedLateral = 10;
    /// <summary>
    /// One column's width in world units.
    /// </summary>
    private float ancho = 1;
    /// <summary>
    /// Only x is used, as a rotation cooldown set by Rotar and decayed to zero by Update.
    /// </summary>
    private Vector3 isRotating = new Vector3 (0, 0, 0);
    // Use this for initialization
    void Start () {
		
	}

    /// <summary>
    /// Gems are children of this object so they follow its movement; the start column is 3.
    /// </summary>
    public void inicializar(int difficulty)
    {
        //inicializamos y colocamos abajo del array
        posx = 3;
                
        // Integer Random.Range excludes its upper bound, so types run from 1 to difficulty minus
        // 1: difficulty 5 gives types 1 to 4, and 7 allows all six.
        switch(Random.Range(1, difficulty))
        {
            case 1:
                {
                    gemUp = Instantiate(gema1, gameObject.transform);
                    gemUp.GetComponent<Gem>().setTipo(1);
                    break;
                }
            case 2:
                {
                    gemUp = Instantiate(gema2, gameObject.transform);
                    gemUp.GetComponent<Gem>().setTipo(2);
                    break;
                }
            case 3:
                {
                    gemUp = Instantiate(gema3, gameObject.transform);
                    gemUp.GetComponent<Gem>().setTipo(3);
                    break;
                }
            case 4:
                {
                    gemUp = Instantiate(gema4, gameObject.transform);
                    gemUp.GetComponent<Gem>().setTipo(4);
                    break;
                }
            case 5:
                {
                    gemUp = Instantiate(gema5, gameObject.transform);
                    gemUp.GetComponent<Gem>().setTipo(5);
                    break;
                }
            case 6:
                {
                    gemUp = Instantiate(gema6, gameObject.transform);
                    gemUp.GetComponent<Gem>().setTipo(6);
                    break;
                }
        }
        
        Vector3 vector = gameObject.transform.position;
        // Top gem one unit above the piece origin, middle at it, bottom one unit below.
        vector.y++;
        gemUp.transform.position = vector;

        switch (Random.Range(1, difficulty))
        {
            case 1:
                {
                    gemMid = Instantiate(gema1, gameObject.transform);
                    gemMid.GetComponent<Gem>().setTipo(1);
                    break;
                }
            case 2:
                {
                    gemMid = Instantiate(gema2, gameObject.transform);
                    gemMid.GetComponent<Gem>().setTipo(2);
                    break;
                }
            case 3:
                {
                    gemMid = Instantiate(gema3, gameObject.transform);
                    gemMid.GetComponent<Gem>().setTipo(3);
                    break;
                }
            case 4:
                {
                    gemMid = Instantiate(gema4, gameObject.transform);
                    gemMid.GetComponent<Gem>().setTipo(4);
                    break;
                }
            case 5:
                {
                    gemMid = Instantiate(gema5, gameObject.transform);
                    gemMid.GetComponent<Gem>().setTipo(5);
                    break;
                }
            case 6:
                {
                    gemMid = Instantiate(gema6, gameObject.transform);
                    gemMid.GetComponent<Gem>().setTipo(6);
                    break;
                }
        }
        
        vector = gameObject.transform.position;
        gemMid.transform.position = vector;

        switch (Random.Range(1, difficulty))
        {
            case 1:
                {
                    gemDown = Instantiate(gema1, gameObject.transform);
                    gemDown.GetComponent<Gem>().setTipo(1);
                    break;
                }
            case 2:
                {
                    gemDown = Instantiate(gema2, gameObject.transform);
                    gemDown.GetComponent<Gem>().setTipo(2);
                    break;
                }
            case 3:
                {
                    gemDown = Instantiate(gema3, gameObject.transform);
                    gemDown.GetComponent<Gem>().setTipo(3);
                    break;
                }
            case 4:
                {
                    gemDown = Instantiate(gema4, gameObject.transform);
                    gemDown.GetComponent<Gem>().setTipo(4);
                    break;
                }
            case 5:
                {
                    gemDown = Instantiate(gema5, gameObject.transform);
                    gemDown.GetComponent<Gem>().setTipo(5);
                    break;
                }
            case 6:
                {
                    gemDown = Instantiate(gema6, gameObject.transform);
                    gemDown.GetComponent<Gem>().setTipo(6);
                    break;
                }
        }
        
        vector = gameObject.transform.position;
        vector.y--;
        gemDown.transform.position = vector;
        CalcularPosY();
    }

    // Update is called once per frame
    void Update () {
        if(cayendo > 0)
        {
            Bajar(cayendo);
        }
        // posy is recomputed after the drop step but before this frame's normal fall.
        CalcularPosY();

        Bajar(speed);

        if (isMoving)
        {            
            // Exact equality is rare, so the overshoot checks below usually end the move by
            // snapping x to destino.
            if (this.transform.position.x == destino)
            {
                isMoving = false;
                return;
            }

            if (izquierda)
            {
                if(this.transform.position.x < destino)
                {
                    Vector3 pos = this.transform.position;
                    pos.x = destino;
                    this.transform.position = pos;
                    isMoving = false;
                    return;
                }
            }
            if (!izquierda)
            {
                if (this.transform.position.x > destino)
                {
                    Vector3 pos = this.transform.position;
                    pos.x = destino;
                    this.transform.position = pos;
                    isMoving = false;
                    return;
                }
            }
                       
            if (izquierda)
            {
                Vector3 posActual = this.transform.position;
                Vector3 posNueva = posActual;
                posNueva.x -= ancho;                           
                // Lerp toward a point one column away with factor deltaTime·speedLateral moves a
                // fixed share of a column per frame: at 60 fps and speedLateral 10, about 0.17
                // units, so destino is passed after about six frames.
                this.transform.position = Vector3.Lerp(posActual, posNueva, Time.deltaTime * speedLateral);
            }
            else
            {
                Vector3 posActual = this.transform.position;
                Vector3 posNueva = posActual;
                posNueva.x += ancho;
                this.transform.position = Vector3.Lerp(posActual, posNueva, Time.deltaTime * speedLateral);
            }
            
        }

        if (isRotating.x != 0)
        {
            // Cooldown decay: from 10 at 60 fps it shrinks by about a sixth per frame and drops
            // below 1 after about 13 frames, where it is zeroed.
            isRotating = Vector3.Lerp(isRotating, new Vector3(0, 0, 0), Time.deltaTime * speedLateral);
            if(isRotating.x < 1)
            {
                isRotating.x = 0;
            }
        }
        
    }

    public void setLevel(int level)
    {
        // Overrides the inspector speed; Bajar multiplies by deltaTime, so level 3 falls at 1.5
        // units per second.
        speed = (0.5f * level);
    }

    public int getPosY()
    {
        return posy;
    }

    public int getPosX()
    {
        return posx;
    }

    /// <summary>
    /// Slot 0 is the bottom gem, 1 the middle, 2 the top; any other value returns null.
    /// </summary>
    public GameObject getGem(int pos)
    {
        if(pos == 0)
        {
            return gemDown;
        }
        if(pos == 1)
        {
            return gemMid;
        }
        if(pos == 2)
        {
            return gemUp;
        }

        return null;
    }

    /// <summary>
    /// The speed argument, not the field, sets the first sideways step, the single BAJAR step and
    /// the CAER drop speed; ROTAR ignores it.
    /// </summary>
    public void Mover(int direccion, float speed)
    {
        if (!isMoving && cayendo == 0)
        {
            switch (direccion)
            {
                case IZQUIERDA:
                    this.Izquierda(speed);
                    break;
                case DERECHA:
                    this.Derecha(speed);
                    break;
                case BAJAR:
                    this.Bajar(speed);
                    break;
                case ROTAR:
                    this.Rotar();
                    break;
                case CAER:
                    this.Caer(speed);
                    break;
            }
        }
    }

    /// <summary>
    /// Cycles the gems: the top one moves down two units to the bottom, the other two rise one, and
    /// the references shift so the names match the new places. Refused while the cooldown runs or
    /// the piece moves sideways.
    /// </summary>
    void Rotar()
    {
        if (isRotating.x == 0 && !isMoving)
        {
            isRotating.x = speedLateral;
            GameObject gemFutDown = gemUp;

            Vector3 pos1 = gemUp.transform.position;
            pos1.y -= 2;
            Vector3 pos2 = gemMid.transform.position;
            pos2.y++;
            Vector3 pos3 = gemDown.transform.position;
            pos3.y++;


            gemUp.transform.position = pos1;
            gemMid.transform.position = pos2;
            gemDown.transform.position = pos3;

            gemUp = gemMid;
            gemMid = gemDown;
            gemDown = gemFutDown;
        }
    }

    void CalcularPosY()
    {
        // Row from world y: y = -3.5 gives row 0, y = -1.1 gives 2.4, rounded to 2.
        posy = Mathf.RoundToInt(transform.position.y + 3.5f);
    }

    void Izquierda(float speed)
    {
        // posx changes as the move starts, not when the piece arrives; column 0 is the left limit.
        if(posx > 0)
        {
            Vector3 posActual = this.transform.position;
            Vector3 posNueva = posActual;
            posNueva.x -= ancho;
            destino = posNueva.x;
            // Only the first partial step happens here; Update continues until destino.
            this.transform.position = Vector3.Lerp(posActual, posNueva, Time.deltaTime * speed);
            isMoving = true;
            izquierda = true;
            posx--;
        }        
    }

    void Derecha(float speed)
    {
        // Column 5 is the right limit, giving six columns.
        if(posx < 5)
        { 
            Vector3 posActual = this.transform.position;
            Vector3 posNueva = posActual;
            posNueva.x += ancho;
            destino = posNueva.x;
            this.transform.position = Vector3.Lerp(posActual, posNueva, Time.deltaTime * speed);
            isMoving = true;
            izquierda = false;
            posx++;
        }        
    }

    void Bajar(float speed)
    {
        Vector3 posActual = this.transform.position;
        Vector3 posNueva = posActual;
        // speed is in units per second; from Mover with BAJAR this adds one frame's worth only.
        posNueva.y -= (Time.deltaTime * speed);
        this.transform.position = posNueva;        
    }

    void Caer(float speed)
    {
        // Once set, the drop speed is added by Update every frame in addition to the normal fall.
        cayendo = speed;
        Bajar(speed);
    }
}
