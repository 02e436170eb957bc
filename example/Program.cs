// Does the Unity host's part for the scripts: builds the level in code, hands the typed input to
// Player as the Input System would, runs the frames and prints what happens after each line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

// Each line runs at most one command; only recognised ones print the state afterwards, so a
// mistyped line is dropped without output.
var level = new Level();
for (string line; (line = Console.ReadLine()) != null;)
{
    if (level.Input(line)) Console.WriteLine(level);
}

public class Level
{
    public readonly Player player;
    public readonly Slider healthBar;
    public readonly SpriteRenderer checkpointSprite;

    public Level()
    {
        Engine.Reset();
        // The ground spans x from -5 to 18 with its top at y 0. It is the only object on layer 6,
        // which is the one bit set in player.groundLayer, so the ground check can find nothing
        // else.
        Box(new Vector2(6.5f, -0.5f), new Vector2(23, 1), "Untagged", false).layer = 6;
        var checkpoint = Box(new Vector2(4, 0.5f), new Vector2(0.5f, 2), "Untagged", true);
        checkpointSprite = checkpoint.AddComponent<SpriteRenderer>();
        checkpoint.AddComponent<Checkpoint>();
        Box(new Vector2(9, 0.5f), new Vector2(2, 1), "FlameZone", true);
        Box(new Vector2(16, 0.5f), new Vector2(1, 1), "Enemies", true);
        // This box lies below and past the ground's right end at x 18, so anything that walks off
        // that end falls into it.
        Box(new Vector2(23, -5), new Vector2(10, 2), "DeathZone", true);

        // A 1 by 1 body centred at y 0.5 rests exactly on the ground's top.
        var body = Box(new Vector2(0, 0.5f), new Vector2(1, 1), "Player", false);
        body.AddComponent<SpriteRenderer>();
        // This is the length the scripts get back from GetCurrentAnimatorStateInfo.
        body.AddComponent<Animator>().stateLength = 0.5f;
        var feet = new GameObject().transform;
        feet.parent = body.transform;
        // Half the body's height down puts the feet on the body's bottom edge, level with the
        // ground's top.
        feet.localPosition = new Vector2(0, -0.5f);
        player = body.AddComponent<Player>();
        player.rb = body.AddComponent<Rigidbody2D>();
        player.speed = 5;
        player.jumpingPower = 8;
        player.groundLayer = 1 << 6;
        player.groundCheck = feet;
        player.healthBar = healthBar = new GameObject().AddComponent<Slider>();
        // Every field above must already be set here, because the scripts' Start runs inside this
        // Step. The step also moves the time to 0.02.
        Engine.Step(); // the first frame, in which the scripts start
    }

    private static GameObject Box(Vector2 position, Vector2 size, string tag, bool isTrigger)
    {
        var box = new GameObject { tag = tag };
        box.transform.position = position;
        var collider = box.AddComponent<Collider2D>();
        collider.size = size;
        collider.isTrigger = isTrigger;
        return box;
    }

    /// <summary>Carries out one typed line; false when it is none of the known commands.</summary>
    public bool Input(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var numbers = new float[words.Length];
        // The numbers are stored at the same index as their words, and words[0] is left unparsed.
        // One argument that fails to parse turns the command into null, so the switch falls to
        // default.
        bool valid = words.Skip(1).Select((w, i) => float.TryParse(w, CultureInfo.InvariantCulture, out numbers[i + 1])).All(ok => ok);
        var performed = new InputAction.CallbackContext(true);
        // The word count is matched as well, so "jump 1" or "move 1" is rejected.
        switch (valid ? words[0] : null, words.Length)
        {
            case ("move", 3): player.Move(new InputAction.CallbackContext(true, new Vector2(numbers[1], numbers[2]))); break;
            case ("jump", 1): player.Jump(performed); break;
            case ("dash", 1): player.Dash(performed); break;
            case ("wait", 2):
                // "wait 0.1" runs frames at t = 0.02, 0.04, … 0.10, which is 5 steps. The 1e-4
                // margin keeps float drift from dropping the last one. A wait of 0 or less runs
                // none.
                for (float t = Time.fixedDeltaTime; t < numbers[1] + 1e-4f; t += Time.fixedDeltaTime) Engine.Step();
                break;
            default: return false;
        }
        return true;
    }

    public override string ToString() =>
        $"t={Time.time:F2} position={player.transform.position} velocity={player.rb.linearVelocity} " +
        $"health={healthBar.value:F1} shown={player.GetComponent<SpriteRenderer>().enabled}";
}
