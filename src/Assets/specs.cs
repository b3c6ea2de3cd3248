/*
 * Runs specs that test the gunpowder test framework against itself. run registers one top-level
 * group whose beforeEach loads the "test" scene. Inside it are nested groups for the selector,
 * each matcher, scene resetting and beforeEach ordering. Small helpers turn selector results into
 * Unity GameObjects, so specs can set position and renderer state directly before checking
 * matchers. Each matcher spec wraps a match in expect and asserts both toPass and toFail, with and
 * without not(). The last two groups depend on state carried between specs: captured positions and
 * a shared counter.
 */
using System;
using UnityEngine;

[Serializable]
public class specs : gunpowder {
    public specs() {
    }

    public override void run() {
        describe.Invoke("gunpowder", new Action(() => {
            // The hook sits on the outermost group, so it runs before every spec below and reloads
            // the "test" scene each time.
            beforeEach.Invoke(new Func<object>(() => loadScene.Invoke("test")));
            describe.Invoke("selector", new Action(DescribeSelector));
            describe.Invoke("matchers", new Action(DescribeMatchers));
            describe.Invoke("resetting the scene", new Action(DescribeSceneReset));
            describe.Invoke("beforeEach", new Action(DescribeBeforeEach));
        }));
    }

    public override void Main() {
    }

    /// <summary>
    /// Turns a selector result into its GameObject. PositionOf and SetRendered build on it, so the
    /// name lookup lives in one place.
    /// </summary>
    private GameObject SelectedObject(string name) => (GameObject)@_.Invoke(name).getGameObject();

    private Vector3 PositionOf(string name) => SelectedObject(name).transform.position;

    private void SetRendered(string name, bool enabled) {
        // Toggling Renderer.enabled is the only scene change the toBeVisible and toBeHidden specs
        // make. GetComponent returns null when the object has no Renderer, and this line would
        // then throw.
        SelectedObject(name).GetComponent<Renderer>().enabled = enabled;
    }

    private void DescribeSelector() {
        it.Invoke("can find the game object", new Func<Matcher>(() => expect.Invoke(@_.Invoke("box")).toEqual(GameObject.Find("box"))));
        describe.Invoke("actions", new Action(() => describe.Invoke("moveTo", new Func<int>(() => it.Invoke("moves the object to the correct location", new Action(() => {
            // Each axis is asserted separately, so moveTo(0, 3, 2) must leave the position at
            // exactly (0, 3, 2).
            @_.Invoke("ball").moveTo(0, 3, 2);
            Vector3 position = PositionOf("ball");
            expect.Invoke(position.x).toEqual(0);
            expect.Invoke(position.y).toEqual(3);
            expect.Invoke(position.z).toEqual(2);
        }))))));
    }

    private void DescribeMatchers() {
        describe.Invoke("toBeTruthy", new Action(DescribeTruthy));
        describe.Invoke("toBeFalsy", new Action(DescribeFalsy));
        describe.Invoke("toExist", new Action(DescribeExist));
        describe.Invoke("toEqual", new Action(DescribeEqual));
        describe.Invoke("toHavePosition", new Action(DescribePosition));
        describe.Invoke("toBeVisible", new Action(DescribeVisible));
        describe.Invoke("toBeHidden", new Action(DescribeHidden));
    }

    private void DescribeTruthy() {
        it.Invoke("is true", new Action(() => {
            // The inner match sits inside an outer expect, so the spec asserts whether the match
            // passes or fails instead of failing itself.
            expect.Invoke(match.Invoke(true).toBeTruthy()).toPass();
            expect.Invoke(match.Invoke(false).toBeTruthy()).toFail();
        }));
        it.Invoke("is not true", new Action(() => {
            expect.Invoke(match.Invoke(false).not().toBeTruthy()).toPass();
            expect.Invoke(match.Invoke(true).not().toBeTruthy()).toFail();
        }));
    }

    private void DescribeFalsy() {
        it.Invoke("is false", new Action(() => {
            expect.Invoke(match.Invoke(false).toBeFalsy()).toPass();
            expect.Invoke(match.Invoke(true).toBeFalsy()).toFail();
        }));
        it.Invoke("is not false", new Action(() => {
            expect.Invoke(match.Invoke(true).not().toBeFalsy()).toPass();
            expect.Invoke(match.Invoke(false).not().toBeFalsy()).toFail();
        }));
    }

    private void DescribeExist() {
        it.Invoke("is null", new Action(() => {
            // null goes in directly, and the matcher must report it as not existing.
            expect.Invoke(match.Invoke(null).not().toExist()).toPass();
            expect.Invoke(match.Invoke(null).toExist()).toFail();
        }));
        it.Invoke("exists in scene", new Action(() => {
            expect.Invoke(match.Invoke(@_.Invoke("box")).toExist()).toPass();
            expect.Invoke(match.Invoke(@_.Invoke("box")).not().toExist()).toFail();
        }));
    }

    private void DescribeEqual() {
        it.Invoke("equals", new Action(() => {
            expect.Invoke(match.Invoke(1).toEqual(1)).toPass();
            expect.Invoke(match.Invoke(1).toEqual(3)).toFail();
        }));
        it.Invoke("does not equal", new Action(() => {
            expect.Invoke(match.Invoke(3).not().toEqual(1)).toPass();
            expect.Invoke(match.Invoke(1).not().toEqual(1)).toFail();
        }));
    }

    private void DescribePosition() {
        it.Invoke("has the correct position", new Action(() => {
            // The position is set explicitly first, so the check does not depend on where the
            // scene places the box. (3, 2, 1) has the same components in reverse order.
            SelectedObject("box").transform.position = new Vector3(1f, 2f, 3f);
            expect.Invoke(match.Invoke(@_.Invoke("box")).toHavePosition(1, 2, 3)).toPass();
            expect.Invoke(match.Invoke(@_.Invoke("box")).toHavePosition(3, 2, 1)).toFail();
        }));
        it.Invoke("does not have the correct position", new Action(() => {
            SelectedObject("box").transform.position = new Vector3(1f, 2f, 3f);
            expect.Invoke(match.Invoke(@_.Invoke("box")).not().toHavePosition(3, 2, 1)).toPass();
            expect.Invoke(match.Invoke(@_.Invoke("box")).not().toHavePosition(1, 2, 3)).toFail();
        }));
    }

    private void DescribeVisible() {
        it.Invoke("is visible", new Action(() => {
            // Within one spec the renderer is set both ways: the passing case is asserted first,
            // then the state is flipped for the failing case.
            SetRendered("ball", true);
            expect.Invoke(match.Invoke(@_.Invoke("ball")).toBeVisible()).toPass();
            SetRendered("ball", false);
            expect.Invoke(match.Invoke(@_.Invoke("ball")).toBeVisible()).toFail();
        }));
        it.Invoke("is not visible", new Action(() => {
            SetRendered("ball", false);
            expect.Invoke(match.Invoke(@_.Invoke("ball")).not().toBeVisible()).toPass();
            SetRendered("ball", true);
            expect.Invoke(match.Invoke(@_.Invoke("ball")).not().toBeVisible()).toFail();
        }));
    }

    private void DescribeHidden() {
        it.Invoke("is hidden", new Action(() => {
            // toBeHidden mirrors toBeVisible: a disabled renderer should pass and an enabled one
            // should fail.
            SetRendered("box", false);
            expect.Invoke(match.Invoke(@_.Invoke("box")).toBeHidden()).toPass();
            SetRendered("box", true);
            expect.Invoke(match.Invoke(@_.Invoke("box")).toBeHidden()).toFail();
        }));
        it.Invoke("is not hidden", new Action(() => {
            SetRendered("box", true);
            expect.Invoke(match.Invoke(@_.Invoke("box")).not().toBeHidden()).toPass();
            SetRendered("box", false);
            expect.Invoke(match.Invoke(@_.Invoke("box")).not().toBeHidden()).toFail();
        }));
    }

    private void DescribeSceneReset() {
        context.Invoke("a test finishes", new Action(() => {
            // The positions are read in the context body, outside any it, so they hold the box and
            // ball positions from before either spec moves them.
            Vector3 boxPosition = PositionOf("box");
            Vector3 ballPosition = PositionOf("ball");
            it.Invoke("moves the objects", new Action(() => {
                @_.Invoke("box").moveTo(5, 5, 5);
                @_.Invoke("ball").moveTo(3, 3, 3);
            }));
            // This spec passes only if the beforeEach scene load undoes the moves made by the spec
            // above.
            it.Invoke("resets the objects", new Action(() => {
                expect.Invoke(@_.Invoke("box")).toHavePosition(boxPosition.x, boxPosition.y, boxPosition.z);
                expect.Invoke(@_.Invoke("ball")).toHavePosition(ballPosition.x, ballPosition.y, ballPosition.z);
            }));
        }));
    }

    private void DescribeBeforeEach() {
        // Every hook and spec below shares this counter, and nothing resets it, so each expected
        // value is a running total.
        int runTimes = 0;
        beforeEach.Invoke(new Func<int>(() => runTimes++));
        // First spec: 0 + 1 = 1.
        it.Invoke("increments the number", new Func<Matcher>(() => expect.Invoke(runTimes).toEqual(1)));
        describe.Invoke("nested beforeEach", new Action(() => {
            beforeEach.Invoke(new Func<int>(() => runTimes--));
            // The outer hook runs, then this one: 1 + 1 − 1 = 1.
            it.Invoke("increments and decrements the number", new Func<Matcher>(() => expect.Invoke(runTimes).toEqual(1)));
            describe.Invoke("another nested beforeEach", new Action(() => {
                beforeEach.Invoke(new Func<int>(() => runTimes--));
                // All three hooks run: 1 + 1 − 1 − 1 = 0.
                it.Invoke("increments and double decrements the number", new Func<Matcher>(() => expect.Invoke(runTimes).toEqual(0)));
            }));
        }));
        context.Invoke("another nested beforeEach", new Action(() => {
            beforeEach.Invoke(new Func<int>(() => runTimes++));
            // 0 + 1 + 1 = 2. The decrementing hooks belong to the sibling group and are not
            // expected to run here.
            it.Invoke("double increments the number", new Func<Matcher>(() => expect.Invoke(runTimes).toEqual(2)));
        }));
        // 2 + 1 = 3. The expected values assume specs run in declaration order, with outer hooks
        // before inner ones.
        it.Invoke("increments the number again", new Func<Matcher>(() => expect.Invoke(runTimes).toEqual(3)));
    }
}
