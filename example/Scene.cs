/*
 * Builds the ship's world afresh on each load. It clears the engine, then creates the objects in a
 * fixed order, nests them under their parents, fills each game's public fields, and wires button
 * taps to game methods through lambdas. The order matters: the engine calls Start in the order the
 * behaviours were added. Objects that no field holds, such as the audio sources and AlignedText,
 * can be reached only by their names.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The ship's scene, built as Unity would load it: the objects that the scripts find by name, every
/// public field set, and the taps wired as the inspector's onClick would wire them.
/// </summary>
public static class Scene
{
    public static void Load()
    {
        // Clearing first stops a second load from leaving old objects behind, which Find would
        // return before the new ones because it searches in creation order.
        Engine.Clear();
        foreach (var audio in new[] { "AsteroidAudio", "HeatAudio", "HeatAudioUI", "PowerAudio", "SimonAudio", "SimonAudioUI", "TrajectoryAudio", "TrajectoryAudioUI" })
        {
            Add<AudioSource>(audio, null);
        }
        // RoomLights carries Lights, and the three Light objects are its children, so
        // ToggleLight's GetComponentsInChildren reaches all of them.
        var roomLights = Add<Lights>("RoomLights", null).gameObject;
        for (int i = 1; i <= 3; i++)
        {
            Add<Light>("RoomLight" + i, roomLights);
        }
        // The four games that the power outage powers down.
        var games = new GameObject("Games");

        // Each game's object is a child of Games, so setting Games inactive marks every game
        // object under it as hidden in the printout.
        var asteroids = Add<AsteroidDestroyer>("AsteroidDestroyer", games);
        asteroids.panel = Make("AsteroidPanel", asteroids.gameObject, true);
        var pod = Make("Pod", asteroids.panel, true).transform;
        var asteroidLight = MakeIndicator("AsteroidLight", asteroids.panel);
        // The four comets are children of the pool's object, which sits under AsteroidPanel.
        asteroids.cometPool = Add<CometPool>("CometPool", asteroids.panel);
        for (int i = 1; i <= 4; i++)
        {
            var comet = Add<Comet>("Comet" + i, asteroids.cometPool.gameObject);
            // Comets are parked at y = 100000 relative to CometPool, with both images off, so
            // nothing shows until a script moves them and enables them.
            comet.transform.localPosition = new Vector3(0, 100000, 0);
            comet.speed = 1;
            // cometImg is on the comet's own object. The explosion image is on a child object, so
            // each comet has two images.
            comet.cometImg = comet.gameObject.AddComponent<Image>();
            comet.cometImg.enabled = false;
            comet.explosionImg = Add<Image>("Comet" + i + "Explosion", comet.gameObject);
            comet.explosionImg.enabled = false;
            // Every comet homes on the same Pod transform and reports to the same AsteroidLight
            // indicator.
            comet.homingPos = pod;
            comet.gameLight = asteroidLight;
        }
        asteroids.xBound = 3;
        asteroids.ySpawn = 5;
        asteroids.f1 = Add<ParticleSystem>("Fire1", asteroids.panel);
        asteroids.f2 = Add<ParticleSystem>("Fire2", asteroids.panel);
        asteroids.f3 = Add<ParticleSystem>("Fire3", asteroids.panel);
        // The three fires start inactive.
        foreach (var fire in new[] { asteroids.f1, asteroids.f2, asteroids.f3 })
        {
            fire.gameObject.SetActive(false);
        }
        asteroids.incomingDebris = Clip("incomingDebris");
        asteroids.destroyAsteroidSound = Clip("destroyAsteroidSound");
        asteroids.podHitByAsteroid = Clip("podHitByAsteroid");

        var heat = Add<HeatShields>("HeatShields", games);
        heat.heatShieldsPanel = Make("HeatShieldsPanel", heat.gameObject, true);
        heat.r1i = Add<Image>("Ring1", heat.heatShieldsPanel);
        heat.r2i = Add<Image>("Ring2", heat.heatShieldsPanel);
        heat.r3i = Add<Image>("Ring3", heat.heatShieldsPanel);
        // The ring fields are the transforms of the three ring images, so a rotation applied to
        // ringN is what the printout shows as that image's z angle.
        heat.ring1 = heat.r1i.transform;
        heat.ring2 = heat.r2i.transform;
        heat.ring3 = heat.r3i.transform;
        heat.ringSpeed = 20;
        heat.errorMargin = 5;
        heat.gameLight = MakeIndicator("HeatLight", heat.heatShieldsPanel);
        heat.timeLeftText = Add<Text>("HeatTimeLeft", heat.heatShieldsPanel);
        heat.timeLimit = 40;
        heat.heatShieldsDown = Clip("heatShieldsDown");
        heat.heatShieldsUp = Clip("heatShieldsUp");
        heat.heatTap = Clip("heatTap");
        heat.heatPower = Clip("heatPower");
        heat.wrongAnswer = Clip("wrongAnswer");
        // HeatScreen is the object a click HeatScreen command finds. Its myHS points back to the
        // HeatShields game it reports to.
        Add<HeatShieldPress>("HeatScreen", heat.heatShieldsPanel).myHS = heat;

        var simon = Add<SimonSays>("SimonSays", games);
        simon.buttonsHolder = Make("SimonButtons", simon.gameObject, true);
        var simonButtons = new Button[4];
        for (int i = 0; i < 4; i++)
        {
            // Copies i so that each listener keeps its own value. A C# for loop shares one i, so
            // capturing it directly would make every button call CheckAnswer(4). Here Simon1 calls
            // CheckAnswer(0) and Simon4 calls CheckAnswer(3).
            int answer = i;
            simonButtons[i] = MakeButton("Simon" + (i + 1), simon.buttonsHolder, () => simon.CheckAnswer(answer));
        }
        simon.b1 = simonButtons[0];
        simon.b2 = simonButtons[1];
        simon.b3 = simonButtons[2];
        simon.b4 = simonButtons[3];
        simon.leftInd = MakeIndicator("SimonLeft", simon.gameObject);
        simon.rightInd = MakeIndicator("SimonRight", simon.gameObject);
        simon.gameLight = MakeIndicator("SimonLight", simon.gameObject);
        // The error screen is an image that starts disabled, while the power-down screen and the
        // button block below are objects that start inactive.
        simon.errorScreen = Add<Image>("SimonErrorScreen", simon.gameObject);
        simon.errorScreen.enabled = false;
        simon.powerDownScreen = Make("SimonPowerDown", simon.gameObject, false);
        simon.buttonBlock = Make("SimonBlock", simon.gameObject, false);
        simon.sparks = Add<ParticleSystem>("Sparks", simon.gameObject);
        simon.sparks2 = Add<ParticleSystem>("Sparks2", simon.gameObject);
        simon.timeLeftText = Add<Text>("SimonTimeLeft", simon.gameObject);
        simon.timeLimit = 45;
        simon.simonDown = Clip("simonDown");
        simon.simonUp = Clip("simonUp");
        simon.buttonPress = Clip("buttonPress");
        simon.wrongAnswer = Clip("wrongAnswer");
        simon.powerUp = Clip("powerUp");

        var trajectory = Add<TrajectoryAlignment>("TrajectoryAlignment", games);
        trajectory.randomIntABSRange = 60;
        // The power-down screen starts inactive, while the pivot and the button holder start
        // active.
        trajectory.powerDownScreen = Make("TrajectoryPowerDown", trajectory.gameObject, false);
        trajectory.rotationPivot = Make("Pivot", trajectory.gameObject, true).transform;
        Add<Text>("AlignedText", trajectory.gameObject);
        trajectory.gameLight = MakeIndicator("TrajectoryLight", trajectory.gameObject);
        trajectory.leverSequence = Add<WellFired.USSequencer>("Lever", trajectory.gameObject);
        trajectory.buttonsLocation = Make("TrajectoryButtons", trajectory.gameObject, true);
        // Both arrows call the same method; true is passed for the left arrow and false for the
        // right.
        trajectory.leftArrow = MakeButton("LeftArrow", trajectory.buttonsLocation, () => trajectory.MoveLeftRight(true));
        trajectory.rightArrow = MakeButton("RightArrow", trajectory.buttonsLocation, () => trajectory.MoveLeftRight(false));
        // The check button turns itself off before CheckTarget, so later taps do nothing, because
        // Pressed needs it lit, until it is activated again.
        trajectory.checkButton = MakeButton("CheckButton", trajectory.buttonsLocation, () =>
        {
            trajectory.checkButton.DeactivateButton();
            trajectory.CheckTarget();
        });
        trajectory.timeLeftText = Add<Text>("TrajectoryTimeLeft", trajectory.gameObject);
        trajectory.timeLimit = 40;
        trajectory.trajectoryUp = Clip("trajectoryUp");
        trajectory.trajectoryDown = Clip("trajectoryDown");
        trajectory.buttonpress = Clip("buttonpress");
        trajectory.powerUp = Clip("powerUp");

        var outage = Add<PowerOutage>("PowerOutage", null);
        outage.games = games;
        outage.workLight = Make("WorkLight", outage.gameObject, false);
        outage.otherPanels = Make("OtherPanels", outage.gameObject, false);
        outage.buttonGO = Make("PowerButtons", outage.gameObject, true);
        for (int i = 1; i <= 9; i++)
        {
            // The button is declared before it is assigned, so the lambda can name the button it
            // belongs to. It is set by the time any tap runs, and because it is declared inside
            // the loop each lambda holds its own. A tap on Power3 turns Power3 off and then calls
            // PowerButtonOff.
            Button button = null;
            button = MakeButton("Power" + i, outage.buttonGO, () =>
            {
                button.DeactivateButton();
                outage.PowerButtonOff();
            });
        }
        // The power panel with its two life texts starts inactive.
        outage.powerPanel = Make("PowerPanel", outage.gameObject, false);
        outage.lifeLeftL = Add<Text>("LifeLeftL", outage.powerPanel);
        outage.lifeLeftR = Add<Text>("LifeLeftR", outage.powerPanel);
        outage.preGameLight = Add<Light>("PreGameLight", outage.gameObject);
        outage.timeLimit = 30;
        outage.powerAudioDown = Clip("powerAudioDown");
        outage.powerAudioUp = Clip("powerAudioUp");
        outage.powerDownNoise = Clip("powerDownNoise");
        outage.powerUpNoise = Clip("powerUpNoise");

        // Created last, so that the Start of everything it sets going runs before its own.
        var gameOverPanel = Make("GameOverPanel", null, false);
        // GameHandler is the last behaviour added, and its fields are filled here before any frame
        // runs, so they are set by the time its Start runs.
        var handler = Add<GameHandler>("GameHandler", null);
        handler.asteroidDestroyer = asteroids;
        handler.heatShields = heat;
        handler.simonSays = simon;
        handler.trajectoryAlignment = trajectory;
        handler.powerOutage = outage;
        // With this Random, the wait between malfunctions is drawn from 8 to 15 s, both ends
        // included.
        handler.minGameDelay = 8;
        handler.maxGameDelay = 15;
        handler.gameOverPanel = gameOverPanel;
    }

    /// <summary>
    /// With a null parent the object stays at the root. The active flag only sets activeSelf; a
    /// parent's state is not copied.
    /// </summary>
    static GameObject Make(string name, GameObject parent, bool active)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent?.transform;
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// Returns the new component rather than the object. The object carries only its RectTransform
    /// and this one component.
    /// </summary>
    static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        return Make(name, parent, true).AddComponent<T>();
    }

    /// <summary>
    /// ChangeIndicator colours the Image on its own object, so the indicator needs one beside it.
    /// </summary>
    static Indicator MakeIndicator(string name, GameObject parent)
    {
        var indicator = Add<Indicator>(name, parent);
        indicator.gameObject.AddComponent<Image>();
        return indicator;
    }

    /// <summary>
    /// The Image is added because Button colours and hides the Image on its own object, starting in
    /// its Start. Each call adds exactly one listener.
    /// </summary>
    static Button MakeButton(string name, GameObject parent, UnityAction onClick)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Each call makes a new clip, so two games that ask for wrongAnswer hold separate clips with
    /// the same name.
    /// </summary>
    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }
}
