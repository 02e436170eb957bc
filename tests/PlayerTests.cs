/*
 * Each test gets a new Level from the field initialiser, types commands into it as the example
 * host does, and then checks the player's velocity, position, animator parameters, sprite and
 * health bar. Every timing below counts 0.02 s frames, and every distance uses the layout built in
 * Level.
 */
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene, so the tests run one at a time, each on a new level.
public class PlayerTests
{
    private readonly Level level = new();

    private Vector2 Velocity => level.player.rb.linearVelocity;
    private Vector2 Position => level.player.transform.position;

    private void Type(params string[] lines)
    {
        foreach (var line in lines) level.Input(line);
    }

    [Fact]
    public void Run_SetsSpeedFlipsSpriteAndAnimates()
    {
        // "wait 0.1" is five frames, enough for the scripts to have seen the move.
        Type("move -1 0", "wait 0.1");
        var animator = level.player.GetComponent<Animator>();
        Assert.Equal(-5, Velocity.x);
        Assert.True(level.player.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(1f, animator.parameters["speed"]);
        Assert.Equal(true, animator.parameters["isGrounded"]);
    }

    [Fact]
    public void Jump_OnlyFromTheGround()
    {
        Type("jump");
        Assert.Equal(8, Velocity.y);
        Type("wait 0.1", "jump");
        // After five frames of gravity the first jump's 8 has fallen to about 7. A second jump
        // honoured in mid-air would have set 8 again.
        Assert.InRange(Velocity.y, 6, 7.5f);
    }

    [Fact]
    public void Dash_FacingWayForItsDuration_ThenCoolsDown()
    {
        Type("dash", "wait 0.02");
        // The dash at t 0.02 is refused, since its cooldown started at time 0.
        Assert.Equal(0, Velocity.x); // the cooldown counts from time 0
        Type("wait 1", "dash", "wait 0.02");
        Assert.Equal(30, Velocity.x);
        Type("wait 0.25");
        Assert.Equal(0, Velocity.x);
        Type("dash", "wait 0.02");
        Assert.Equal(0, Velocity.x);
    }

    [Fact]
    public void Dash_OnceInTheAirUntilLanding()
    {
        Type("wait 1", "jump", "wait 0.1", "move 0 1", "dash", "wait 0.02");
        Assert.InRange(Velocity.y, 15.5f, 16); // 20 x 0.8 upwards, less one step of gravity
        Type("wait 1.1", "dash", "wait 0.02");
        Assert.True(Position.y > 1);
        Assert.InRange(Velocity.y, -5, 10);
        Type("wait 5", "dash", "wait 0.02");
        Assert.InRange(Velocity.y, 15.5f, 16);
    }

    [Fact]
    public void Checkpoint_HiddenAndMovesTheRespawnPoint()
    {
        Assert.False(level.checkpointSprite.enabled);
        Type("move 1 0", "wait 3.2");
        // Moving at 5 a second for 3.2 s takes the player past the checkpoint at x 4 and on to
        // where the body meets the enemy box (from x 15). The player is expected back on the
        // checkpoint.
        Assert.Equal(new Vector2(4, 0.5f), Position);
    }

    [Theory]
    [InlineData("wait 3.2")] // into the enemy
    [InlineData("wait 2.7", "jump", "wait 2.5")] // over the enemy into the pit
    public void Death_EmptiesTheBarAndRespawnsWithFullHealth(params string[] lines)
    {
        Type("move 1 0");
        Type(lines);
        Assert.Equal(0, level.healthBar.value);
        Assert.Equal(new Vector2(4, 0.5f), Position);
        Type("wait 1.2");
        Assert.Equal(100, level.healthBar.value);
        Assert.Equal(new Vector2(4, 0.5f), Position);
    }

    [Fact]
    public void FlameZone_Burns90ASecondWhileInside()
    {
        Type("move 1 0", "wait 2.3", "move 0 0", "wait 1");
        float health = level.healthBar.value;
        // The body overlaps the flame box from x 7.5 to 10.5, which is 0.6 s at 5 a second. At 90
        // a second that costs about 54, leaving roughly 46.
        Assert.InRange(health, 43, 49);
        Type("wait 1");
        // By now the player stands past the zone, so no more health is lost.
        Assert.Equal(health, level.healthBar.value);
    }
}
