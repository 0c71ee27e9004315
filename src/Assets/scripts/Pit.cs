/*
 * Runs a falling-gem puzzle on a grid of gem objects that is 6 cells wide and 16 high. Update
 * drives the cycle. The player steers the current piece until it lands, and its three gems are
 * written into the grid. Lines of three are burst and the gaps are closed. While any gem is still
 * falling the grid waits, then it is checked again, so chains repeat until nothing matches and a
 * new piece spawns. The flags jugando, cayendo, enMenu and fin pick the phase each frame, and a
 * finished game saves a high score per difficulty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
public class Pit : MonoBehaviour {
	public const int IZQUIERDA = 1;
	public const int DERECHA = 2;
	public const int BAJAR = 3;
	public const int ROTAR = 4;
	public const int CAER = 5;
	public float speedLateral, speedDown;
	public int level, points;
	private int pointsTemp;
	public int dificultad;
	public AudioClip music, fx, levelUp, wow, great, perfect, awesome;
	public GameObject pieza;
	public GameObject panelFin,Anuncios;
	private int levelActual=1;
	private GameObject clonPieza;
	private Pieza scriptPieza;
	private AudioSource musicSound, fxSound, levelSound;
	private int alto=16;
	private int ancho=6;
	/// <summary>
	/// Scratch marks filled by ComprobarPit: 1 means the gem at that cell bursts this pass.
	/// </summary>
	private int[,] paraBorrar;
	private GameObject[,] gemas;
	private float mouseDown;
	/// <summary>
	/// enMenu starts true, so Update does nothing until empezarPartida runs.
	/// </summary>
	private bool enMenu=true,jugando, cayendo, fin;
	void Start () {
		
		// Time stays frozen until empezarPartida sets the scale back to 1.
		Time.timeScale=0;
		// Expects at least three AudioSource components: index 0 is music, 1 is effects and 2 is
		// the level-up sound. Saved settings default to full volume and unmuted.
		AudioSource[] sources=GetComponents<AudioSource>();
		fxSound=sources[1];
		fxSound.volume=PlayerPrefs.GetFloat("fxVol", 1.0f);
		if(PlayerPrefs.GetInt("fxOn", 1)==0){
			fxSound.mute=true;
		}else{
			fxSound.mute=false;
		}
		musicSound=sources[0];
		
		
		musicSound.clip=music;
		musicSound.loop=true;
		musicSound.volume=PlayerPrefs.GetFloat("musicVol", 1.0f);
		if(PlayerPrefs.GetInt("musicOn", 1)==0){
			musicSound.mute=true;
		}else{
			musicSound.mute=false;
		}
		levelSound=sources[2];
		levelSound.clip=levelUp;
		levelSound.volume=PlayerPrefs.GetFloat("fxVol", 1.0f);
		if(PlayerPrefs.GetInt("fxOn", 1)==0){
			levelSound.mute=true;
		}else{
			levelSound.mute=false;
		}
		
		
	}
	
	// Update is called once per frame
	void Update () {
		if (!enMenu && !fin) {
			if (jugando) {
				// The piece lands when its reported row drops below zero or the cell at its
				// position is occupied. In a frame it either lands or reads input, never both.
				if (scriptPieza.getPosY () < 0 || gemas [scriptPieza.getPosX (), scriptPieza.getPosY ()] != null) {
					ColocarGemas ();
				} else {
					LeerTeclas ();
				}
			}
			// Not playing and nothing falling means a piece just landed or a fall has settled. The
			// scan then either starts another fall or spawns a new piece.
			if (!jugando && !cayendo) {
				ComprobarPit ();
			}
			
			if (cayendo) {
				ComprobarSiCayendoAun ();
			}
		}
		// pause sets enMenu, so this block runs once per game over rather than every frame.
		if (!enMenu && fin) {
			pause ();
			int best = PlayerPrefs.GetInt ("Highscore" + dificultad,0);
			if (points > best) {
				PlayerPrefs.SetInt ("Highscore" + dificultad, points);
				PlayerPrefs.Save ();
			}
			Anuncios.GetComponent<UnityAdsButton>().MostrarAnuncio();
			panelFin.SetActive(true);
		}
	}
	void ComprobarSiCayendoAun(){
		// Reset first, then set again if any gem still reports that it is falling. ComprobarPit
		// re-runs only once every gem has settled.
		cayendo = false;
		for (int x=0; x<ancho; x++) {
			for (int y=0; y<alto; y++) {
				if(gemas[x,y] != null && gemas[x,y].GetComponent<Gem>().getCayendo()){
					cayendo=true;
				}
				
			}
		}
	}
	public int getDifficulty(){
		return dificultad;
	}
	public int getPoints(){
		return points;
	}
	public int getLevel(){
		return level;
	}
	public void pause(){
		musicSound.Pause ();
		Time.timeScale=0;
		
		enMenu = true;
		
	}


	public float getMusic(){
		
		return musicSound.volume;
	}
	public void setMusic(float vol){
		musicSound.volume=vol;
	}
	public float getFX(){
		return fxSound.volume;
	}
	/// <summary>
	/// The effects volume also drives the level-up source, as in Start.
	/// </summary>
	public void setFx(float vol){

		fxSound.volume = vol;
		levelSound.volume = vol;
	}
	public bool isMusicMute(){
		return musicSound.mute;
	}
	public void muteMusic(bool valor){
		musicSound.mute=valor;
	}
	public bool isFXMute(){
		return fxSound.mute;
	}
	public void muteFX(bool valor){
		fxSound.mute=valor;
		levelSound.mute=valor;
	}
	public void resume(){
		musicSound.UnPause ();
		Time.timeScale = 1;
		enMenu = false;
	}
	public void restart(){
		empezarPartida (dificultad);
	}
	/// <summary>
	/// Destroys any previous piece and gems before building a new grid, so the same call restarts a
	/// game. The parameter shadows the field, hence this.dificultad.
	/// </summary>
	public void empezarPartida(int dificultad){
		fin = false;
		musicSound.time=0;
		musicSound.Play ();
		if (clonPieza != null) {
			Destroy (clonPieza);
		}
		if (gemas != null) {
			for (int y=0; y<alto; y++) {
				for (int x=0; x<ancho; x++) {
					if(gemas[x,y] != null){
						Destroy(gemas[x,y]);		
					}
				}
			}
		}
		this.dificultad = dificultad;
		gemas = new GameObject[ancho, alto];
		paraBorrar = new int[ancho, alto];
		for (int j=0; j<alto; j++) {
			for (int i=0; i<ancho; i++) {
				paraBorrar [i, j] = 0;
				gemas [i, j] = null;
			}
		}
		speedLateral = 10;
		speedDown = 20;
		level = 1;
		points = 0;
		pointsTemp=0;
		clonPieza = Instantiate (pieza);
		scriptPieza = clonPieza.GetComponent<Pieza> ();
		scriptPieza.inicializar (dificultad);
		Time.timeScale=1;
		jugando = true;
		enMenu = false;
	}
	void recolocarGemas(){
		for (int x=0; x<ancho; x++) {
			for (int y=0; y<alto; y++) {
				if(gemas[x,y] != null){
					gemas[x,y].GetComponent<Gem>().setPos(x, y);
				}
			}
		}
	}
	/// <summary>
	/// This first pass only animates. Each gem above an empty cell gets Caer(1) once per gap
	/// beneath it, so a gem with two empty cells below is told to fall twice.
	/// </summary>
	void CaerPiezas(){
	
		for (int y=0; y<alto; y++) {
			for (int x=0; x<ancho; x++) {
				if(gemas[x,y] == null){
					for (int i=y+1; i<alto; i++) {
						if(gemas[x,i] != null){
							gemas[x,i].GetComponent<Gem>().Caer(1);
						}
					}
				}
			}
		}
		int contador;
		// Each pass moves every column down by one above each empty cell. It repeats until a pass
		// moves no gem, since a column with several gaps needs more than one pass.
		do {
			contador = 0;
			for (int y=0; y<alto; y++) {
				for (int x=0; x<ancho; x++) {
					if (gemas [x, y] == null) {
						for (int i=y; i<alto-1; i++) {
							if (gemas[x, i + 1] != null) {
								contador++;
							}
							gemas [x, i] = gemas [x, i + 1];
							gemas [x, i + 1] = null;
						}
					}
				}
			}
		} while(contador!=0);
	}
	void ComprobarPit(){
		int[,] pit;
		// The grid is copied into an array with a two-cell border of zeros, so the offsets of up
		// to 2 below stay in range. 0 means empty and is skipped, so the border never forms a
		// match.
		pit=new int[ancho+4, alto+4];
		for(int y=0; y<alto+4; y++){
			for(int x=0; x<ancho+4; x++){
				pit[x,y]=0;
			}
		}
		for(int y=0; y<alto; y++){
			for(int x=0; x<ancho; x++){
				if(gemas[x,y]!=null){
					pit[x+2,y+2]=gemas[x,y].GetComponent<Gem>().getTipo();
				}else{
					pit[x+2,y+2]=0;
				}
				paraBorrar[x,y]=0;
				
			}
		}
		// Each non-empty cell is tested as the start, middle or end of three equal types
		// horizontally, vertically and on both diagonals, and marks only itself. Every cell of a
		// run is tested, so longer runs clear whole; four equal types in a row all get marked.
		for(int x=2; x<ancho+2; x++){
			for(int y=2; y<alto+2; y++){
				if(pit[x,y]!=0){
					if(pit[x,y]==pit[x+1,y] && pit[x,y]==pit[x+2,y]){
						paraBorrar[x-2,y-2]=1;
					}if(pit[x,y]==pit[x-1,y] && pit[x,y]==pit[x+1,y]){
						paraBorrar[x-2,y-2]=1;
					}if(pit[x,y]==pit[x-2,y] && pit[x,y]==pit[x-1,y]){
						paraBorrar[x-2,y-2]=1;
					}if(pit[x,y]==pit[x,y+1] && pit[x,y]==pit[x,y+2]){
						paraBorrar[x-2,y-2]=1;
					}if(pit[x,y]==pit[x,y+1] && pit[x,y]==pit[x,y-1]){
						paraBorrar[x-2,y-2]=1;
					}if(pit[x,y]==pit[x,y-1] && pit[x,y]==pit[x,y-2]){
						paraBorrar[x-2,y-2]=1;
					}if(pit[x,y]==pit[x+1,y+1] && pit[x,y]==pit[x-1,y-1]){
						paraBorrar[x-2,y-2]=1;
					}if(pit[x,y]==pit[x+1,y+1] && pit[x,y]==pit[x+2,y+2]){
						paraBorrar[x-2,y-2]=1;
					}if(pit[x,y]==pit[x-1,y-1] && pit[x,y]==pit[x-2,y-2]){
						paraBorrar[x-2,y-2]=1;
					}if(pit[x,y]==pit[x-1,y+1] && pit[x,y]==pit[x+1,y-1]){
						paraBorrar[x-2,y-2]=1;
					}if(pit[x,y]==pit[x-1,y+1] && pit[x,y]==pit[x-2,y+2]){
						paraBorrar[x-2,y-2]=1;
					}if(pit[x,y]==pit[x+1,y-1] && pit[x,y]==pit[x+2,y-2]){
						paraBorrar[x-2,y-2]=1;
					}
				}
			}
		}
		// Each marked gem adds one to pointsTemp, even when it lies on two lines at once. Any
		// burst switches the phase to falling.
		cayendo = false;
		jugando = true;
		for(int x=0; x<ancho; x++){
			for(int y=0; y<alto; y++){
				if(paraBorrar[x,y]==1){
					pointsTemp++;					
					cayendo=true;
					jugando=false;
					if(!fxSound.isPlaying){
						fxSound.PlayOneShot(fx);
					}
					gemas[x,y].GetComponent<Gem>().reventar();
					gemas[x,y]=null;
				}
			}
		}
		// The chain ends only when a scan finds nothing. The gems counted over all its passes are
		// then multiplied by the level: 3 + 3 gems at level 2 give 12.
		if (jugando) {
			pointsTemp=pointsTemp*level;
		}
		if (cayendo) {
			CaerPiezas ();
		}
		if (jugando) {
			CrearPiezaNueva ();
		}
	}
	void CrearPiezaNueva(){
		// An occupied cell at column 3, row 13 ends the game instead of spawning a piece, before
		// the pending points are added.
		if (gemas [3, 13] != null) {
			fin=true;
			return;
		}
		points+=pointsTemp;
		// pointsTemp is already multiplied by the level. At level 1 it takes four gems to play the
		// sound, while at level 2 any clear of three (6) does.
		if(pointsTemp>3){			
			fxSound.clip=wow;
			fxSound.Play ();
			fxSound.clip=fx;
		}
		pointsTemp=0;
		// 150 points gives Log10 ≈ 2.18, truncated to 2, so level 3. Below 10 points the level is
		// 1, and the check below raises any result that is not positive to 1.
		level = ((int)Mathf.Log10 (points) + 1);
		if(level<=0){
			level=1;
		}
		// levelActual holds the last announced level, so the sound plays only when the level
		// changes.
		if (level != levelActual) {
			levelActual = level;
			levelSound.Play();
		}
		// Syncs each gem's stored position with its array index after CaerPiezas has packed the
		// array.
		recolocarGemas ();
		clonPieza = Instantiate (pieza);
		scriptPieza = clonPieza.GetComponent<Pieza> ();
		scriptPieza.inicializar (dificultad);
		scriptPieza.setLevel (level);
		mouseDown=0;
	}
	void ColocarGemas(){

		// Gem 0 goes one row above the piece's reported position, and gems 1 and 2 go above it.
		// Clearing jugando hands control to ComprobarPit on the next frame.
		gemas [scriptPieza.getPosX (), scriptPieza.getPosY () + 1] = Instantiate (scriptPieza.getGem (0));
		gemas [scriptPieza.getPosX (), scriptPieza.getPosY () + 1].GetComponent<Gem> ().setPos (scriptPieza.getPosX (), scriptPieza.getPosY () + 1);
		gemas [scriptPieza.getPosX (), scriptPieza.getPosY () + 2] = Instantiate (scriptPieza.getGem (1));
		gemas [scriptPieza.getPosX (), scriptPieza.getPosY () + 2].GetComponent<Gem> ().setPos (scriptPieza.getPosX (), scriptPieza.getPosY () + 2);
		gemas [scriptPieza.getPosX (), scriptPieza.getPosY () + 3] = Instantiate (scriptPieza.getGem (2));
		gemas [scriptPieza.getPosX (), scriptPieza.getPosY () + 3].GetComponent<Gem> ().setPos (scriptPieza.getPosX (), scriptPieza.getPosY () + 3);
		Destroy (clonPieza);
		jugando = false;
	}
	void LeerTeclas(){
		int x = scriptPieza.getPosX ();
		int y = scriptPieza.getPosY ();
		// Touch input is read before the keys. A touch that lasts under 0.5 s from Began to Ended
		// is a tap and rotates the piece, which needs a Began to have been recorded since
		// mouseDown was last zeroed. A move whose downward delta is beyond 10 drops the piece.
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch (0);
			if (touch.phase == TouchPhase.Began) {
				mouseDown=Time.time;
			} if(touch.phase==TouchPhase.Ended && mouseDown>0 && Time.time-mouseDown<0.5f){
					scriptPieza.Mover (ROTAR, 0);
				mouseDown=0;
				return;
			}else if(touch.phase==TouchPhase.Moved){
				print("deltaposition="+touch.deltaPosition.y);
				if(touch.deltaPosition.y<-10){
						scriptPieza.Mover (CAER, speedDown);
						return;
				}
			}
			// Any other touch steers. It is projected into the world at depth -2.6 and compared
			// with the piece's x, with a dead zone of 0.5 on each side. A side move happens only
			// inside the grid and when the neighbouring cell is empty.
			Vector3 coord = touch.position;
				coord.z = -3f + 0.4f;
				coord = Camera.main.ScreenToWorldPoint (coord);
				float margen = clonPieza.transform.position.x;
			if (coord.x > margen+0.5f) {
					if(x<5 && gemas[x+1,y]==null){
						scriptPieza.Mover(DERECHA, speedLateral);
				}
				return;
			} else if (coord.x < margen-0.5f) {
					if( x>0 && gemas[x-1,y]==null){
						scriptPieza.Mover(IZQUIERDA, speedLateral);
				}
				return;
			} 
		}
		// Keys are checked in the order left, right, down, up, and only the first held key acts in
		// a frame.
		if (Input.GetKey (KeyCode.LeftArrow)) {
			if(x>0 && gemas[x-1,y]==null){
			scriptPieza.Mover (IZQUIERDA, speedLateral);
			}
			return;
		}
		if (Input.GetKey (KeyCode.RightArrow)) {
			if(x<5 && gemas[x+1,y]==null){
			scriptPieza.Mover (DERECHA, speedLateral);
			}
			return;
		}
		if (Input.GetKey (KeyCode.DownArrow)) {
			scriptPieza.Mover (BAJAR, speedDown);
			return;
		}
		if (Input.GetKey (KeyCode.UpArrow)) {
			scriptPieza.Mover (ROTAR, 0);
			return;
		}
	}
}
