/*
 * Drives an Escena with the same commands the console takes, plus extra frames, then checks the
 * board through Tablero, points and level from the pit, the audio sources' played clips and saved
 * PlayerPrefs values. Each test gets its own Escena from the constructor, which first deletes
 * PlayerPrefs.txt; Salir builds a second one mid-test to check what a fresh start brings back.
 * Soltar does most of the work: it sets a piece's gem kinds, steers and drops it, and waits for
 * the next piece, so a test describes a board as a list of drops.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The scene and the engine's state are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JuegoTests
{
    Escena e;

    public JuegoTests()
    {
        File.Delete("PlayerPrefs.txt");
        e = new Escena();
    }

    // The Pit's sources: 0 music, 1 fx, 2 level.
    AudioSource Fuente(int i)
    {
        return e.pit.GetComponents<AudioSource>()[i];
    }

    void Empezar(int dificultad)
    {
        e.Comando("play");
        e.Comando("difficulty " + dificultad);
    }

    /// <summary>
    /// Kinds go from the bottom gem, index 0, upward; a piece must be falling.
    /// </summary>
    Pieza Elegir(int abajo, int medio, int arriba)
    {
        Pieza p = e.Pieza();
        p.getGem(0).GetComponent<Gem>().setTipo(abajo);
        p.getGem(1).GetComponent<Gem>().setTipo(medio);
        p.getGem(2).GetComponent<Gem>().setTipo(arriba);
        return p;
    }

    // Steers a piece of those kinds to the column, drops it, and waits for the next piece or the end.
    void Soltar(int columna, int abajo, int medio, int arriba)
    {
        Pieza p = Elegir(abajo, medio, arriba);
        // At most six steps, each a one-frame key press plus resting frames, so a blocked piece
        // cannot keep the loop going.
        for (int i = 0; i < 6 && p.getPosX() != columna; i++) e.Comando(p.getPosX() < columna ? "right" : "left");
        e.Comando("swipe");
        // After the swipe, waits up to 600 frames, ten seconds, until a different piece falls or
        // the end panel shows; one more frame follows.
        for (int i = 0; i < 600 && (e.Pieza() == null || e.Pieza() == p) && !e.panelFin.activeSelf; i++) e.Frames(1);
        e.Frames(1);
    }

    int[] Columna(int x, int desde, int hasta)
    {
        int[,] t = e.Tablero();
        // Rows desde to hasta inclusive, bottom first.
        return Enumerable.Range(desde, hasta - desde + 1).Select(y => t[x, y]).ToArray();
    }

    // Gems in the pit, below where a new piece appears.
    int Gemas()
    {
        // Rows 13 to 15 are left out, where the first test finds a new piece.
        return Enumerable.Range(0, 6).Sum(x => Columna(x, 0, 12).Count(k => k != 0));
    }

    [Fact]
    public void UnaDificultadEmpiezaLaPartidaConUnaPiezaQueCae()
    {
        Empezar(2);
        Assert.Null(GameObject.Find("Panel dificultad"));
        Assert.False(e.fondo.activeSelf);
        Assert.True(Fuente(0).isPlaying);
        Pieza p = e.Pieza();
        Assert.Equal(3, p.getPosX());
        // At difficulty 2 every gem of the first piece is kind 1.
        Assert.All(new[] { 0, 1, 2 }, i => Assert.Equal(1, p.getGem(i).GetComponent<Gem>().getTipo()));
        // A new piece shows in column 3, rows 13 to 15.
        Assert.Equal(new[] { 1, 1, 1 }, Columna(3, 13, 15));
        float y = p.transform.position.y;
        e.Frames(60);
        Assert.True(p.transform.position.y < y);
    }

    [Fact]
    public void LasFlechasMuevenRotanYBajanLaPieza()
    {
        Empezar(7);
        Pieza p = Elegir(1, 2, 3);
        e.Comando("right");
        Assert.Equal(4, p.getPosX());
        // Column 4 is world x 1.5 (4 - 2.5).
        Assert.Equal(1.5f, p.transform.position.x);
        e.Comando("up");
        // Up moves the top gem to the bottom: 1,2,3 from the bottom becomes 3,1,2.
        Assert.Equal(new[] { 3, 1, 2 }, Columna(4, 0, 15).Where(k => k != 0));
        float y = p.transform.position.y;
        e.Comando("down 10");
        // down 10 holds the key for 10 frames, then the 15 resting ones pass.
        Assert.True(y - p.transform.position.y > 3);
        // From column 4 the fifth press meets the wall, so the piece stays in column 0, at x -2.5.
        for (int i = 0; i < 5; i++) e.Comando("left");
        Assert.Equal(0, p.getPosX());
        Assert.Equal(-2.5f, p.transform.position.x);
    }

    [Fact]
    public void LosToquesMuevenRotanYDejanCaerLaPieza()
    {
        Empezar(7);
        Pieza p = Elegir(1, 2, 3);
        // A touch one column left of the piece moves it left one column; a tap rotates it as up
        // does.
        e.Comando("touch left");
        Assert.Equal(2, p.getPosX());
        e.Comando("tap");
        Assert.Equal(new[] { 3, 1, 2 }, Columna(2, 0, 15).Where(k => k != 0));
        // Three touches reach column 5 from 2; the fourth meets the wall.
        for (int i = 0; i < 4; i++) e.Comando("touch right");
        Assert.Equal(5, p.getPosX());
        float y = p.transform.position.y;
        e.Comando("swipe");
        Assert.True(y - p.transform.position.y > 3);
    }

    [Fact]
    public void LaPiezaSeColocaEnElSueloYSobreOtrasGemas()
    {
        Empezar(7);
        Soltar(3, 1, 2, 3);
        // The first piece lands on the floor, rows 0 to 2, the second on top of it, rows 3 to 5.
        Assert.Equal(new[] { 1, 2, 3, 0 }, Columna(3, 0, 3));
        Soltar(3, 4, 5, 6);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 0 }, Columna(3, 0, 6));
    }

    [Fact]
    public void TresEnFilaRevientanPuntuanYLasDeArribaCaen()
    {
        Empezar(7);
        // The bottom gems, all kind 1, line up on row 0 across columns 0 to 2: three points, fx
        // but no wow, a flash, and the gems above drop a row.
        Soltar(0, 1, 2, 3);
        Soltar(1, 1, 3, 2);
        Soltar(2, 1, 2, 3);
        Assert.Equal(3, e.pit.getPoints());
        Assert.Contains(Fuente(1).played, c => c.name == "fx");
        Assert.DoesNotContain(Fuente(1).played, c => c.name == "wow");
        Assert.Contains(Engine.Active(), g => g.name == "flash");
        Assert.Equal(new[] { 2, 3, 0 }, Columna(0, 0, 2));
        Assert.Equal(new[] { 3, 2, 0 }, Columna(1, 0, 2));
    }

    /// <summary>
    /// Each entry is column:bottom,middle,top. The first is one upright piece; the second lines
    /// kind 1 up on (0,0), (1,1), (2,2); the third on (0,2), (1,1), (2,0); the fourth leaves only
    /// pairs.
    /// </summary>
    [Theory]
    [InlineData("0:4,4,4", 3)]
    [InlineData("0:1,2,3 1:2,1,3 2:3,2,1", 3)]
    [InlineData("0:3,2,1 1:2,1,3 2:1,3,2", 3)]
    [InlineData("0:1,1,2 1:2,2,3", 0)]
    public void TresEnColumnaODiagonalRevientanYDosNo(string piezas, int puntos)
    {
        Empezar(7);
        string[] lista = piezas.Split(' ');
        foreach (string pieza in lista)
        {
            int[] k = pieza.Split(':', ',').Select(int.Parse).ToArray();
            Soltar(k[0], k[1], k[2], k[3]);
        }
        Assert.Equal(puntos, e.pit.getPoints());
        // Each burst gem scores one here, so the gems left are three per piece less the points.
        Assert.Equal(lista.Length * 3 - puntos, Gemas());
    }

    [Fact]
    public void UnaCadenaRevientaOtraVez()
    {
        Empezar(7);
        // Column 0 gets 2,1,1,1,2,2 from the bottom: the 1s burst for 3, the 2s fall onto the
        // bottom 2 and burst for 3 more, emptying the pit.
        Soltar(0, 2, 1, 1);
        Soltar(0, 1, 2, 2);
        Assert.Equal(6, e.pit.getPoints());
        Assert.Equal(0, Gemas());
    }

    [Fact]
    public void MasDeTresALaVezSuenaWow()
    {
        Empezar(7);
        // Column 0 gets 2,1,1,1,1,2: four 1s burst at once for 4 points and the wow sound, leaving
        // 2,2.
        Soltar(0, 2, 1, 1);
        Soltar(0, 1, 1, 2);
        Assert.Equal(4, e.pit.getPoints());
        Assert.Equal(new[] { 2, 2, 0 }, Columna(0, 0, 2));
        Assert.Contains(Fuente(1).played, c => c.name == "wow");
    }

    [Fact]
    public void A10PuntosSubeElNivelYLaPiezaCaeMasRapido()
    {
        Empezar(7);
        // Each single-kind piece bursts for 3, so 9 points still leave level 1; the fourth makes
        // 12 and level 2.
        for (int k = 1; k <= 3; k++) Soltar(0, k, k, k);
        Assert.Equal(1, e.pit.getLevel());
        Pieza p = e.Pieza();
        float y = p.transform.position.y;
        e.Frames(60);
        float antes = y - p.transform.position.y;
        Soltar(0, 4, 4, 4);
        Assert.Equal(2, e.pit.getLevel());
        Assert.Contains(Fuente(2).played, c => c.name == "levelUp");
        Assert.Equal("12", e.puntos.text);
        Assert.Equal("2", e.nivel.text);
        p = e.Pieza();
        y = p.transform.position.y;
        e.Frames(60);
        // Over 60 frames the level-2 piece falls more than one and a half times as far as the
        // level-1 piece did.
        Assert.True(y - p.transform.position.y > antes * 1.5f);
        // At level 2 three gems score 3 * 2, once.
        Soltar(0, 5, 5, 5);
        Assert.Equal(18, e.pit.getPoints());
    }

    void LlenarColumna3()
    {
        // Up to five 1,2,3 pieces in column 3, a stack with no three alike, until the end panel
        // shows.
        for (int i = 0; i < 5 && !e.panelFin.activeSelf; i++) Soltar(3, 1, 2, 3);
        e.Frames(1);
    }

    [Fact]
    public void AlLlenarLaColumna3AcabaLaPartidaYSeMuestraUnAnuncio()
    {
        // Console output is captured so the ad line can be found.
        TextWriter consola = Console.Out;
        StringWriter salida = new StringWriter();
        Console.SetOut(salida);
        try
        {
            // Column 0's 1,1,1 scores the game's only 3 points before column 3 fills.
            Empezar(7);
            Soltar(0, 1, 1, 1);
            LlenarColumna3();
        }
        finally
        {
            Console.SetOut(consola);
        }
        Assert.True(e.panelFin.activeSelf);
        // The game ends with timeScale 0, and the end texts show the record and this score.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("HighScore\n3", GameObject.Find("Highscore").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("Your score\n3", GameObject.Find("Your score").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(3, PlayerPrefs.GetInt("Highscore7", 0));
        Assert.Contains("an ad is shown", salida.ToString());
    }

    [Fact]
    public void ElRecordSoloCambiaSiSeSupera()
    {
        Empezar(7);
        // The first game scores 3; the second scores nothing and the record stays 3; the third
        // scores 6 and replaces it.
        Soltar(0, 1, 1, 1);
        LlenarColumna3();
        e.Comando("restart");
        LlenarColumna3();
        Assert.Equal(3, PlayerPrefs.GetInt("Highscore7", 0));
        Assert.Equal("HighScore\n3", GameObject.Find("Highscore").GetComponent<UnityEngine.UI.Text>().text);
        e.Comando("restart");
        Soltar(0, 1, 1, 1);
        Soltar(0, 2, 2, 2);
        LlenarColumna3();
        Assert.Equal(6, PlayerPrefs.GetInt("Highscore7", 0));
    }

    [Fact]
    public void PausaContinuarYVolverAEmpezar()
    {
        Empezar(7);
        Soltar(0, 1, 1, 1);
        Soltar(1, 1, 2, 3);
        Pieza p = e.Pieza();
        e.Comando("pause");
        float y = p.transform.position.y;
        e.Frames(60);
        // Paused, the piece keeps its height and the music stops over 60 frames.
        Assert.Equal(y, p.transform.position.y);
        Assert.False(Fuente(0).isPlaying);
        e.Comando("resume");
        e.Frames(60);
        Assert.True(p.transform.position.y < y);
        Assert.True(Fuente(0).isPlaying);
        e.Comando("pause");
        // Restart is taken from the pause panel: it empties the pit, zeroes the points and brings
        // a new piece.
        e.Comando("restart");
        Assert.Equal(0, e.pit.getPoints());
        Assert.Equal(0, Gemas());
        Assert.NotNull(e.Pieza());
    }

    /// <summary>
    /// Quits through the menu's quit and yes buttons, then builds a new Escena to see what the next
    /// start loads.
    /// </summary>
    void Salir()
    {
        e.Comando("menu");
        e.Comando("quit");
        e.Comando("yes");
        e = new Escena();
    }

    [Fact]
    public void LosAjustesCambianElSonidoYSeGuardan()
    {
        e.Comando("settings");
        e.Comando("musicvol 0.4");
        e.Comando("music off");
        // With no number, musicvol only prints a message, so the volume stays 0.4.
        e.Comando("musicvol");
        Assert.Equal(0.4f, Fuente(0).volume);
        Assert.True(Fuente(0).mute);
        e.Comando("fxvol 0.3");
        e.Comando("fx off");
        Assert.Equal(0.3f, Fuente(1).volume);
        Assert.True(Fuente(1).mute);
        // After quitting and starting over, sliders, toggles and both sources come back with the
        // saved values.
        Salir();
        e.Comando("settings");
        Assert.Equal(0.4f, e.sliderMusica.value);
        Assert.False(e.toggleMusica.isOn);
        Assert.Equal(0.3f, e.sliderFx.value);
        Assert.False(e.toggleFx.isOn);
        Assert.Equal(0.4f, Fuente(0).volume);
        Assert.True(Fuente(0).mute);
        Assert.Equal(0.3f, Fuente(1).volume);
        Assert.True(Fuente(1).mute);
    }

    [Fact]
    public void ElSonidoDeNivelSigueLosAjustesDeFxAlEmpezar()
    {
        e.Comando("settings");
        e.Comando("fxvol 0.3");
        e.Comando("fx off");
        Salir();
        // On a fresh start the level source takes the saved fx volume and mute.
        Assert.Equal(0.3f, Fuente(2).volume);
        Assert.True(Fuente(2).mute);
    }

    [Fact]
    public void ElMenuMuestraElFondoConNubesYSuMusica()
    {
        GameObject nube = GameObject.Find("Cloud1");
        float x = nube.transform.localPosition.x;
        e.Frames(10);
        // A cloud's x decreases over 10 frames.
        Assert.True(nube.transform.localPosition.x < x);
        AudioSource musica = GameObject.Find("MenuMusic").GetComponent<AudioSource>();
        Assert.True(musica.isPlaying);
        e.Comando("settings");
        e.Comando("musicvol 0.2");
        e.Comando("music off");
        Assert.Equal(0.2f, musica.volume);
        Assert.True(musica.mute);
        Assert.True(e.fondo.activeSelf);
        e.Comando("menu");
        // Starting a game hides the background, and going back to the menu does not show it again.
        Empezar(4);
        Assert.False(e.fondo.activeSelf);
        Assert.Null(GameObject.Find("Cloud1"));
        e.Comando("menu");
        Assert.False(e.fondo.activeSelf);
    }

    [Fact]
    public void SalirTerminaElPrograma()
    {
        TextWriter consola = Console.Out;
        StringWriter salida = new StringWriter();
        Console.SetOut(salida);
        // The game quits on yes, so play is never echoed.
        Console.SetIn(new StringReader("quit\nyes\nplay\n"));
        try
        {
            Escena.Main();
        }
        finally
        {
            Console.SetOut(consola);
        }
        Assert.Contains("> yes", salida.ToString());
        Assert.DoesNotContain("> play", salida.ToString());
    }

    [Fact]
    public void ParedesYColumnasLlenasParanLaPieza()
    {
        Empezar(7);
        Soltar(2, 1, 2, 3);
        // Column 2 holds three gems, rows 0 to 2; with the piece lowered to row 2 beside them,
        // left is refused.
        Pieza p = Elegir(4, 5, 6);
        while (p.getPosY() > 2) e.Comando("down");
        e.Comando("left");
        Assert.Equal(3, p.getPosX());
    }

    [Fact]
    public void UnaFlechaPulsadaAlLlegarAlSueloNoHundeLaPieza()
    {
        Empezar(7);
        Soltar(2, 1, 2, 3);
        Elegir(4, 5, 6);
        while (e.Pieza().getPosY() > 2) e.Comando("down");
        // Holding left for 800 frames while the piece lands leaves it in column 3, 4,5,6 from the
        // bottom, not in column 2.
        e.Comando("left 800");
        Assert.Equal(new[] { 4, 5, 6 }, Columna(3, 0, 2));
    }
}
