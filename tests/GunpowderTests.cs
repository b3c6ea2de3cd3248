/*
 * Runs gunpowder suites end to end through the example's TestScene and checks what they print. Run
 * resets gunpowder's static run state, sends the Console to string writers, loads scene test and
 * returns the captured stdout and stderr as lines, which each Fact compares with exact expected
 * lines. Parallel runs are turned off because the Console redirection and that static state are
 * shared by the whole process.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GunpowderTests {
    // Runs suite T in scene `test` as the example does; returns the lines logged and the errors.
    static (string[] log, string[] errors) Run<T>() where T : MonoBehaviour, new() {
        // These fields are set through the type, so they outlive a single run and each test resets
        // them before laying out the scene.
        gunpowder.testsFinished = false;
        gunpowder.sceneName = null;
        gunpowder.testsToRun = new UnityScript.Lang.Array();
        gunpowder.beforesToRun = new UnityScript.Lang.Array();
        TextWriter stdout = Console.Out, stderr = Console.Error;
        StringWriter log = new StringWriter(), errors = new StringWriter();
        Console.SetOut(log);
        Console.SetError(errors);
        try {
            TestScene.Run<T>();
        } finally {
            // Restoring in finally keeps later tests and the runner writing to the real console
            // even when the run throws.
            Console.SetOut(stdout);
            Console.SetError(stderr);
        }
        return (Lines(log), Lines(errors));
    }

    /// <summary>
    /// Debug.Log and LogError end each message with a newline, so dropping empty entries removes
    /// the trailing blank piece.
    /// </summary>
    static string[] Lines(StringWriter writer) => writer.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

    [Fact]
    public void BundledSpecsPass() {
        var (log, errors) = Run<specs>();
        Assert.Equal(new[] {"Finished running specs!"}, log);
        Assert.Empty(errors);
    }

    public class Failing : gunpowder {
        public override void run() {
            beforeEach(new Func<object>(() => loadScene("test")));
            it("compares a value", new Func<Matcher>(() => expect(1).toEqual(3)));
            it("looks at scene objects", new Action(() => {
                expect(_("nothing")).toExist();
                expect(_("box")).toHavePosition(5, 5, 5);
                expect(_("ball")).toBeHidden();
            }));
            it("negates", new Func<Matcher>(() => expect(true).not().toBeTruthy()));
        }
    }

    [Fact]
    public void FailedExpectationsAreLoggedAndTheRunGoesOn() {
        var (log, errors) = Run<Failing>();
        // One error line per failed expectation, in order; the three lines from a single it show
        // that one failure does not end that spec, and (1, 0, 0) is where TestScene places box.
        Assert.Equal(new[] {
            "Expected 1 to equal 3",
            "Expected  to exist",
            "Expected box to have position (5, 5, 5) but got (1, 0, 0)",
            "Expected ball to be hidden",
            "Expected True not to be truthy",
        }, errors);
        Assert.Equal(new[] {"Finished running specs!"}, log);
    }

    public class WrongOutcomes : gunpowder {
        public override void run() {
            beforeEach(new Func<object>(() => loadScene("test")));
            it("checks matches", new Action(() => {
                expect(match(1).toEqual(3)).toPass();
                expect(match(1).toEqual(1)).toFail();
            }));
        }
    }

    [Fact]
    public void MatchIsSilentAndWrongOutcomesAreLogged() {
        var (_, errors) = Run<WrongOutcomes>();
        // Only these two lines are expected, so match on its own logs nothing, while toPass and
        // toFail log only when the outcome is the opposite.
        Assert.Equal(new[] {"Expected to pass but failed", "Expected to fail but passed"}, errors);
    }

    public class Empty : gunpowder {
    }

    [Fact]
    public void SuiteWithoutTestsFinishesAtOnce() {
        var (log, errors) = Run<Empty>();
        Assert.Equal(new[] {"Finished running specs!"}, log);
        Assert.Empty(errors);
    }
}
