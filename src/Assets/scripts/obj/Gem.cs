/*
 * Represents one gem: it stores a type number and a grid cell, maps that cell to a world position,
 * animates downward falls, and when popped spawns a flash effect for two seconds and destroys
 * itself. A fall starts with Caer(n), which fixes a target n units below and takes a first step;
 * while cayendo is set, Update keeps calling Caer(0) to ease toward that target until it is within
 * 0.1 units.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Gem : MonoBehaviour {

    public int tipo;
    public bool cayendo;
    Vector3 destinoCaida;
    int posx;
    int posy;
    public GameObject flash;

    float speed = 5f;

    // Use this for initialization
    void Start () {
		
	}

    public void reventar()
    {
        Vector3 spawnPos = this.transform.position;
        spawnPos.z = spawnPos.z - 2;

        GameObject flash1 = Instantiate(flash, spawnPos, Quaternion.identity);
        Destroy(flash1, 2f);
        Destroy(this.gameObject);
    }

	// Update is called once per frame
	void Update () {
        if (cayendo)
        {            
            Caer(0);            
        }
    }

    public void setTipo(int tipo)
    {
        this.tipo = tipo;
    }

    public int getTipo()
    {
        return this.tipo;
    }

    public int getPosX()
    {
        return this.posx;
    }

    public int getPosY()
    {
        return this.posy;
    }

    public bool getCayendo()
    {
        return this.cayendo;
    }

    public void setPos(int x, int y)
    {
        Vector3 nuevaPos = this.transform.position;
        // Grid to world: cell x 0 sits at -2.5 and y 0 at -5, so cell (3, 2) lands at (0.5, -3).
        nuevaPos.x = x -2.5f;        
        nuevaPos.y = y - 5f;
        nuevaPos.z = -2.6f;
        this.transform.position = nuevaPos;
        this.posx = x;
        this.posy = y;
    }

    public void Caer(int posiciones)
    {        
        if (!cayendo)
        {
            Vector3 posicion = this.transform.position;
            destinoCaida = posicion;
            destinoCaida.y -= posiciones;
            this.transform.position = Vector3.Lerp(posicion, destinoCaida, Time.deltaTime * speed);
            cayendo = true;            
        }
        else
        {
            Vector3 posicion = this.transform.position;
            destinoCaida.y -= posiciones;
            this.transform.position = Vector3.Lerp(posicion, destinoCaida, Time.deltaTime * speed);
            // Each frame of an ongoing fall raises speed by one, so the ease accelerates; nothing
            // resets speed afterwards.
            speed = speed + 1;
        }
        if (Mathf.Abs(destinoCaida.y - this.transform.position.y) < 0.1f)
        {
            cayendo = false;
                        
        }
    }

    
}
