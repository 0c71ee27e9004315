// Unity's part, and no more: lays out the scene that the game's scripts expect, runs its frames and
// plays it from commands typed one a line on standard input, printing what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Escena
{
    /// <summary>
    /// Game time advances by this much each frame, so 60 frames make one second, as in the tests'
    /// Frames(60).
    /// </summary>
    const float Dt = 1f / 60;
    /// <summary>
    /// At Dt, fifteen frames are a quarter of a second of game time.
    /// </summary>
    const int Reposo = 15;   // frames that pass after each command

    // Each button and the panels it stands on; pause stands on the game's screen, with no panel open.
    static readonly Dictionary<string, string> botones = new Dictionary<string, string> {
        { "play", "Panel Principal" }, { "settings", "Panel Principal" }, { "quit", "Panel Principal" },
        { "difficulty", "Panel dificultad" }, { "yes", "PanelQuit" }, { "musicvol", "PanelSettings" },
        { "fxvol", "PanelSettings" }, { "music", "PanelSettings" }, { "fx", "PanelSettings" },
        { "resume", "PanelPausa" }, { "restart", "PanelPausa PanelFin" }, { "pause", "" },
        { "menu", "Panel Principal Panel dificultad PanelSettings PanelQuit PanelPausa PanelFin" } };

    /// <summary>
    /// Public so the tests can reach the pit, background, end panel, controls and texts directly.
    /// </summary>
    public Pit pit;
    public GameObject fondo, panelFin;
    public Slider sliderMusica, sliderFx;
    public Toggle toggleMusica, toggleFx;
    public Text puntos, nivel;
    Highscore highscore;
    quitButton salir;
    /// <summary>
    /// Keyed by each panel's name, which is also its GameObject's name; Comando's button check and
    /// Mostrar both compare against these names.
    /// </summary>
    Dictionary<string, GameObject> paneles = new Dictionary<string, GameObject>();

    public Escena()
    {
        // Engine starts over before anything is built; the tests make a new Escena for each test,
        // and again after quitting within one.
        Engine.Reset();
        // flash and Pieza are templates kept out of the scene (see Prefab).
        GameObject flash = Prefab("flash");
        GameObject prefabPieza = Prefab("Pieza");
        // x 0.5 falls in column 3 by Tablero's mapping (0.5 + 2.5 = 3), the column where the tests
        // expect a new piece.
        prefabPieza.transform.position = new Vector3(0.5f, 9, 0);
        Pieza pieza = prefabPieza.AddComponent<Pieza>();
        // Six gem templates, gema1 to gema6, each Gem holding the flash template.
        GameObject[] gemas = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            gemas[i] = Prefab("gema" + (i + 1));
            gemas[i].AddComponent<Gem>().flash = flash;
        }
        pieza.gema1 = gemas[0];
        pieza.gema2 = gemas[1];
        pieza.gema3 = gemas[2];
        pieza.gema4 = gemas[3];
        pieza.gema5 = gemas[4];
        pieza.gema6 = gemas[5];

        pit = Nuevo<Pit>("Pit", null);
        pit.pieza = prefabPieza;
        pit.music = new AudioClip("music");
        pit.fx = new AudioClip("fx");
        pit.levelUp = new AudioClip("levelUp");
        pit.wow = new AudioClip("wow");
        pit.great = new AudioClip("great");
        pit.perfect = new AudioClip("perfect");
        pit.awesome = new AudioClip("awesome");
        // Three sources, added in the order the tests index them: 0 for music, 1 for fx (the only
        // one given its clip here), 2 for the level sound.
        pit.gameObject.AddComponent<AudioSource>();
        pit.gameObject.AddComponent<AudioSource>().clip = pit.fx;
        pit.gameObject.AddComponent<AudioSource>();

        puntos = Nuevo<Text>("Puntos", null);
        Puntos p = puntos.gameObject.AddComponent<Puntos>();
        p.pit = pit.gameObject;
        p.text = puntos;
        nivel = Nuevo<Text>("Level", null);
        nivel.gameObject.AddComponent<Level>().pit = pit.gameObject;

        // Panels have no parent, and only Panel Principal starts active, so the first screen is
        // the main menu.
        foreach (string nombre in new[] { "Panel Principal", "Panel dificultad", "PanelSettings", "PanelQuit", "PanelPausa", "PanelFin" })
        {
            paneles[nombre] = new GameObject(nombre);
            paneles[nombre].SetActive(nombre == "Panel Principal");
        }
        // Pit and this class share one end panel, which also carries the Highscore component and
        // its two texts.
        pit.panelFin = panelFin = paneles["PanelFin"];
        highscore = panelFin.AddComponent<Highscore>();
        highscore.pit = pit.gameObject;
        highscore.highscoreText = Nuevo<Text>("Highscore", panelFin);
        highscore.yourScoreText = Nuevo<Text>("Your score", panelFin);
        // The settings controls sit on PanelSettings, each script pointed at the pit; Comando
        // writes to these controls, not to the pit.
        GameObject ajustes = paneles["PanelSettings"];
        sliderMusica = Nuevo<Slider>("SliderMusic", ajustes);
        sliderMusica.gameObject.AddComponent<SliderMusic>().pit = pit.gameObject;
        sliderFx = Nuevo<Slider>("SliderFX", ajustes);
        sliderFx.gameObject.AddComponent<SliderFX>().pit = pit.gameObject;
        toggleMusica = Nuevo<Toggle>("checkMusic", ajustes);
        toggleMusica.gameObject.AddComponent<checkMusic>().pit = pit.gameObject;
        toggleFx = Nuevo<Toggle>("checkFX", ajustes);
        toggleFx.gameObject.AddComponent<checkFX>().pit = pit.gameObject;
        salir = Nuevo<quitButton>("Quit", paneles["PanelQuit"]);

        // The background holds the menu music and two clouds, and the Canvas's Background
        // component is given it.
        fondo = new GameObject("Background");
        Nuevo<Background>("Canvas", null).background = fondo;
        Nuevo<AudioSource>("MenuMusic", fondo).gameObject.AddComponent<MusicBackground>().music = new AudioClip("menu music");
        Nuevo<CloudMovement>("Cloud1", fondo).transform.localPosition = new Vector3(100, 0, 0);
        Nuevo<CloudMovement>("Cloud2", fondo).transform.localPosition = new Vector3(400, 0, 0);
        pit.Anuncios = Nuevo<UnityAdsButton>("Anuncios", null).gameObject;
        // One frame runs before Main prints the first screen.
        Frames(1);
    }

    /// <summary>
    /// The object is taken out of Engine.scene as soon as it is made, so the template itself is not
    /// one of the scene's objects.
    /// </summary>
    static GameObject Prefab(string nombre)
    {
        GameObject g = new GameObject(nombre);
        Engine.scene.Remove(g);
        return g;
    }

    // A new object of that name, under padre if given, with a component T.
    static T Nuevo<T>(string nombre, GameObject padre) where T : Component, new()
    {
        GameObject g = new GameObject(nombre);
        // Without a parent the object stays at the top level.
        if (padre != null) g.transform.SetParent(padre.transform);
        return g.AddComponent<T>();
    }

    /// <summary>
    /// Stops early once Engine.running turns false, as after the quit button; an n of zero or less
    /// runs no frame.
    /// </summary>
    public void Frames(int n)
    {
        for (int i = 0; i < n && Engine.running; i++) Engine.Frame(Dt);
    }

    /// <summary>
    /// The first active object with a Pieza component, or null when there is none, which Soltar in
    /// the tests waits past.
    /// </summary>
    public Pieza Pieza()
    {
        return Engine.Active().Select(g => g.GetComponent<Pieza>()).FirstOrDefault(p => p != null);
    }

    public void Comando(string linea)
    {
        // Extra spaces are dropped, so a blank line does nothing and "down   10" reads as "down
        // 10".
        string[] p = linea.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return;
        string arg = p.Length > 1 ? p[1] : "";
        // n falls back to 1 when the argument is missing or not an integer: "down 10" gives 10,
        // "down" and "down x" give 1.
        int n = int.TryParse(arg, out int v) ? v : 1;
        bool abierto = paneles.Values.Any(x => x.activeSelf);
        // A listed button is refused when it is not on screen: pause needs every panel closed, the
        // others need an active panel whose name occurs in their entry. For "yes" with only Panel
        // Principal open, "PanelQuit" does not contain "Panel Principal", so the message prints
        // and nothing else happens.
        if (botones.TryGetValue(p[0], out string en) && (en == "" ? abierto : !paneles.Values.Any(x => x.activeSelf && en.Contains(x.name))))
        {
            Console.WriteLine("(no " + p[0] + " button on the screen)");
            return;
        }
        switch (p[0])
        {
            case "play": Mostrar("Panel dificultad"); break;
            case "settings": Mostrar("PanelSettings"); break;
            case "quit": Mostrar("PanelQuit"); break;
            case "menu": Mostrar("Panel Principal"); break;
            case "difficulty":
                // Checked before any panel closes, so a wrong difficulty leaves the difficulty
                // panel open.
                if (n < 2 || n > 7) { Console.WriteLine("(difficulty is 2 to 7)"); return; }
                Mostrar(null);
                pit.empezarPartida(n);
                break;
            // Returns at once, without resting frames, since the game is quitting.
            case "yes": salir.quitGame(); return;
            case "pause": Mostrar("PanelPausa"); pit.pause(); break;
            case "resume": Mostrar(null); pit.resume(); break;
            case "restart": Mostrar(null); pit.restart(); break;
            case "musicvol":
            case "fxvol":
                // InvariantCulture reads "0.4" the same in any locale; without a valid number the
                // slider keeps its value. Setting value calls the slider's listeners only when it
                // actually changes.
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float vol)) { Console.WriteLine("(" + p[0] + " needs a number from 0 to 1)"); return; }
                (p[0] == "musicvol" ? sliderMusica : sliderFx).value = vol;
                break;
            case "music":
                // Any argument but "on", or none, turns the toggle off; Toggle carries no event,
                // so the script's onChange is called by hand.
                toggleMusica.isOn = arg == "on";
                toggleMusica.GetComponent<checkMusic>().onChange();
                break;
            case "fx":
                toggleFx.isOn = arg == "on";
                toggleFx.GetComponent<checkFX>().onChange();
                break;
            case "left": Tecla(KeyCode.LeftArrow, n); break;
            case "right": Tecla(KeyCode.RightArrow, n); break;
            case "down": Tecla(KeyCode.DownArrow, n); break;
            case "up": Tecla(KeyCode.UpArrow, n); break;
            // "touch left" taps one column left of the piece; any other argument, or none, taps
            // one column right.
            case "touch": Tocar(arg == "left" ? -1 : 1, 0); break;
            case "tap": Tocar(0, 0); break;
            case "swipe": Tocar(0, -50); break;
            // wait runs just its n frames, without the resting frames.
            case "wait": Frames(n); return;
            default: Console.WriteLine("(unknown command: " + p[0] + ")"); return;
        }
        // Each command that gets this far is followed by the resting frames, so its effect has
        // played out before the screen prints.
        Frames(Reposo);
    }

    void Mostrar(string panel)
    {
        // Exactly the named panel ends up active; null, or a name that is no panel, closes them
        // all.
        foreach (GameObject x in paneles.Values) x.SetActive(x.name == panel);
    }

    void Tecla(KeyCode tecla, int frames)
    {
        // The key counts as held for each of the frames; clearing afterwards releases every key.
        Input.keys.Add(tecla);
        Frames(frames);
        Input.keys.Clear();
    }

    // A short touch, columnas beside the piece; with a move down between, a swipe.
    void Tocar(float columnas, float bajada)
    {
        Pieza p = Pieza();
        // The touch x is a world x turned into pixels: with the piece at 0.5 and columnas -1, (0.5
        // - 1) * 100 + 300 = 250, which Camera.ScreenToWorldPoint turns back into -0.5. With no
        // piece, x 0 is used.
        Vector2 pos = new Vector2(((p == null ? 0 : p.transform.position.x) + columnas) * 100 + Screen.width / 2f, 0);
        // Began, an optional Moved carrying the drag in deltaPosition (-50, downward, for a
        // swipe), then Ended, each in a frame of its own.
        Toque(TouchPhase.Began, pos, 0);
        if (bajada != 0) Toque(TouchPhase.Moved, pos, bajada);
        Toque(TouchPhase.Ended, pos, 0);
    }

    void Toque(TouchPhase fase, Vector2 pos, float bajada)
    {
        // mousePosition follows the touch too; the touch is gone again after its single frame.
        Input.touches.Add(new Touch { phase = fase, position = pos, deltaPosition = new Vector2(0, bajada) });
        Input.mousePosition = pos;
        Frames(1);
        Input.touches.Clear();
    }

    // The kind of gem in each cell, from the gems' positions; a falling piece's gems on the rows where they would land.
    public int[,] Tablero()
    {
        // Six columns by sixteen rows; 0 means an empty cell.
        int[,] t = new int[6, 16];
        foreach (GameObject g in Engine.Active().Where(g => g.GetComponent<Gem>() != null))
        {
            Vector3 v = g.transform.position;
            // World x -2.5 to 2.5 maps to columns 0 to 5.
            int x = (int)Math.Round(v.x + 2.5f);
            // A loose gem's row is rounded, one with a parent takes the ceiling: a piece gem at y
            // 3.2 gives 8.2 and row 9, a loose gem at -4.9 gives 0.1 and row 0.
            int y = (int)(g.transform.parent == null ? Math.Round(v.y + 5) : Math.Ceiling(v.y + 5));
            // Gems off the board are skipped, and a later gem in the same cell overwrites an
            // earlier one.
            if (x >= 0 && x < 6 && y >= 0 && y < 16) t[x, y] = g.GetComponent<Gem>().getTipo();
        }
        return t;
    }

    public string Pantalla()
    {
        StringBuilder s = new StringBuilder();
        int[,] t = Tablero();
        // Flash positions, to mark empty cells where a burst is showing.
        List<Vector3> flashes = Engine.Active().Where(g => g.name == "flash").Select(g => g.transform.position).ToList();
        // Rows print from 15 down, so row 0, the floor, comes last.
        for (int y = 15; y >= 0; y--)
        {
            s.Append(y.ToString().PadLeft(2) + " |");
            // A cell shows its gem kind, else * when a flash rounds to it, else a dot.
            for (int x = 0; x < 6; x++)
                s.Append(t[x, y] > 0 ? " " + t[x, y] : flashes.Any(f => Math.Round(f.x + 2.5f) == x && Math.Round(f.y + 5) == y) ? " *" : " .");
            s.AppendLine(" |");
        }
        s.AppendLine("   +-------------+\n      0 1 2 3 4 5");
        s.AppendLine("Puntos " + puntos.text + "   Level " + nivel.text);
        // Lists the active panels, plus the background when it is active.
        s.AppendLine("open: " + string.Join(", ", Engine.Active().Where(g => paneles.ContainsKey(g.name) || g == fondo).Select(g => g.name)));
        IEnumerable<GameObject> nubes = Engine.Active().Where(g => g.GetComponent<CloudMovement>() != null);
        if (nubes.Any()) s.AppendLine("clouds at x = " + string.Join(", ", nubes.Select(g => g.transform.localPosition.x.ToString("0"))));
        // The end panel's texts hold line breaks, flattened here onto one line.
        if (panelFin.activeSelf) s.AppendLine(highscore.highscoreText.text.Replace('\n', ' ') + " | " + highscore.yourScoreText.text.Replace('\n', ' '));
        List<AudioSource> fuentes = Engine.Active().SelectMany(g => g.GetComponents<AudioSource>()).ToList();
        // One entry per active audio source: clip name (blank with no clip), volume to two
        // decimals, then muted and playing when so.
        s.AppendLine("sound: " + string.Join(" | ", fuentes.Select(a => a.clip?.name + " " + a.volume.ToString("0.00", CultureInfo.InvariantCulture) + (a.mute ? " muted" : "") + (a.isPlaying ? " playing" : ""))));
        s.AppendLine("played: " + string.Join(", ", fuentes.SelectMany(a => a.played).Select(c => c.name)));
        // The played lists are emptied once printed, so each screen shows only the sounds since
        // the previous one.
        fuentes.ForEach(a => a.played.Clear());
        return s.ToString();
    }

    public static void Main()
    {
        Escena escena = new Escena();
        Console.Write(escena.Pantalla());
        string linea;
        // Reads until input ends or the game stops running; each line is echoed after "> " before
        // it runs.
        while (Engine.running && (linea = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + linea);
            escena.Comando(linea);
            // Once quit, no further screen prints.
            if (Engine.running) Console.Write(escena.Pantalla());
        }
        Application.Quit();   // the end of input closes the game, as closing its window does
    }
}
