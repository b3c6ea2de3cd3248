/*
 * Provides a small spec-style test runner for Unity scenes. A gunpowder subclass overrides run to
 * register nested describe/context blocks, beforeEach hooks and it tests. Each test is queued
 * together with an Array built from the hooks registered when it was added. Each Start pops one
 * test, runs its hooks and body, then reloads the scene named through loadScene; the queue, scene
 * name and finished flag are static, so they outlive the reload. Tests check values through
 * Matcher objects from expect, which logs failures, or match, which only records them, and
 * Selector looks up scene objects by name and moves them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;
[System.Serializable]
public class Selector {
    public object _gameObject;

    public Selector(object selector)
    {
        // GameObject.Find returns null when nothing matches, so _gameObject can be null; toExist
        // on such a selector then reports it as missing.
        this._gameObject = GameObject.Find((string)Boo.Lang.Runtime.RuntimeServices.Coerce(selector, typeof(string)));
    }

    public virtual void moveTo(object x, object y, object z)
    {
        // Coordinates arrive as boxed objects and are unboxed to floats through the Boo runtime,
        // so callers can pass numbers of any numeric type.
        Vector3 to = new Vector3(
            Boo.Lang.Runtime.RuntimeServices.UnboxSingle(x),
            Boo.Lang.Runtime.RuntimeServices.UnboxSingle(y),
            Boo.Lang.Runtime.RuntimeServices.UnboxSingle(z)
        );
        object transform = UnityRuntimeServices.GetProperty(this._gameObject, "transform");
        ((Transform)transform).position = to;
        UnityRuntimeServices.PropagateValueTypeChanges(
            new UnityRuntimeServices.ValueTypeChange[] {
                new UnityRuntimeServices.MemberValueTypeChange(
                    this._gameObject,
                    "transform",
                    transform
                )
            }
        );
    }

    [Boo.Lang.DuckTyped]
    public virtual object getGameObject()
    {
        return this._gameObject;
    }
}
[System.Serializable]
public class Matcher {
    public object _actual;
    public object _negate;
    public object _failed;
    public object _showErrors;

    public Matcher(object actual, object showErrors)
    {
        this._negate = false;
        this._failed = false;
        this._showErrors = showErrors;
        // A null actual is replaced by a Null marker instance, which toExist also treats as
        // missing; messages then print the marker's type name.
        if (object.ReferenceEquals(actual, null)) {
            this._actual = new Null();
            return;
        }
        Type type = actual.GetType();
        // This is an exact type match, so only a Selector itself is unwrapped to its GameObject,
        // not a subclass.
        if (type == typeof(Selector)) {
            this._actual = UnityRuntimeServices.Invoke(
                actual,
                "getGameObject",
                new object[0],
                typeof(MonoBehaviour)
            );
            return;
        }
        // A Matcher argument only passes on its _failed flag and leaves _actual null. For example,
        // expect(match(1).toEqual(2)).toFail() logs nothing, because the inner matcher failed.
        if (type == typeof(Matcher)) {
            this._failed = UnityRuntimeServices.GetProperty(actual, "_failed");
            return;
        }
        this._actual = actual;
    }

    public virtual void printError(object message)
    {
        // match passes false here, so failures are still recorded in _failed but nothing is
        // logged.
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(this._showErrors)) {
            Debug.LogError(message);
        }
    }

    public virtual Matcher toExist()
    {
        // Both a null reference and the Null marker count as not existing.
        bool exists = !object.ReferenceEquals(this._actual, null);
        if (exists) {
            exists = UnityRuntimeServices.GetTypeOf(this._actual) != typeof(Null);
        }
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(this._negate)) {
            if (exists) {
                this.printError(
                    "Expected " + this._actual + " not to exist"
                );
                this._failed = true;
            }
            return this;
        }
        if (!exists) {
            this.printError(
                "Expected " + this._actual + " to exist"
            );
            this._failed = true;
        }
        return this;
    }

    public virtual Matcher toBeTruthy()
    {
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(this._negate)) {
            // This is an equality test against true through the Boo runtime, not a truthiness
            // conversion like the one applied to _negate.
            if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this._actual, true)) {
                this.printError(
                    "Expected " + this._actual + " not to be truthy"
                );
                this._failed = true;
            }
            return this;
        }
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this._actual, true)) {
            this.printError(
                "Expected " + this._actual + " to be truthy"
            );
            this._failed = true;
        }
        return this;
    }

    public virtual Matcher toBeFalsy()
    {
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(this._negate)) {
            if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this._actual, false)) {
                this.printError(
                    "Expected " + this._actual + " not to be falsy"
                );
                this._failed = true;
            }
            return this;
        }
        // As with toBeTruthy, only a value equal to false passes; null or zero is judged by
        // runtime equality, not by falsiness.
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this._actual, false)) {
            this.printError(
                "Expected " + this._actual + " to be falsy"
            );
            this._failed = true;
        }
        return this;
    }

    public virtual Matcher toEqual(object expected)
    {
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(this._negate)) {
            if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this._actual, expected)) {
                this.printError(
                    "Expected " + this._actual + " not to equal " + expected
                );
                this._failed = true;
            }
            return this;
        }
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this._actual, expected)) {
            this.printError(
                "Expected " + this._actual + " to equal " + expected
            );
            this._failed = true;
        }
        return this;
    }

    public virtual Matcher toHavePosition(
        object expectedX,
        object expectedY,
        object expectedZ
    )
    {
        // Reads transform.position by name at run time, so _actual must be an object with a
        // transform, such as the GameObject taken from a Selector.
        object p = UnityRuntimeServices.GetProperty(
            UnityRuntimeServices.GetProperty(this._actual, "transform"),
            "position"
        );
        Vector3 expected = new Vector3(
            Boo.Lang.Runtime.RuntimeServices.UnboxSingle(expectedX),
            Boo.Lang.Runtime.RuntimeServices.UnboxSingle(expectedY),
            Boo.Lang.Runtime.RuntimeServices.UnboxSingle(expectedZ)
        );
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(this._negate)) {
            // The comparison is exact with no tolerance: (1,2,3) against (1,2,3.0001) gives a
            // nonzero distance and counts as a different position.
            if (Vector3.Distance((Vector3)p, expected) == 0) {
                this.printError(
                    "Expected " + UnityRuntimeServices.GetProperty(this._actual, "name") + " not to have position " + expected + " but got " + p
                );
                this._failed = true;
            }
            return this;
        }
        if (Vector3.Distance((Vector3)p, expected) != 0) {
            this.printError(
                "Expected " + UnityRuntimeServices.GetProperty(this._actual, "name") + " to have position " + expected + " but got " + p
            );
            this._failed = true;
        }
        return this;
    }

    public virtual Matcher toBeVisible()
    {
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(this._negate)) {
            // Visibility here means only that the object's renderer is enabled, not that any
            // camera can see it.
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(
                    UnityRuntimeServices.GetProperty(
                        this._actual,
                        "renderer"
                    ),
                    "enabled"
                ))) {
                this.printError(
                    "Expected " + UnityRuntimeServices.GetProperty(this._actual, "name") + " not to be visible"
                );
                this._failed = true;
            }
            return this;
        }
        if (!Boo.Lang.Runtime.RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(
                UnityRuntimeServices.GetProperty(this._actual, "renderer"),
                "enabled"
            ))) {
            this.printError(
                "Expected " + UnityRuntimeServices.GetProperty(this._actual, "name") + " to be visible"
            );
            this._failed = true;
        }
        return this;
    }

    public virtual Matcher toBeHidden()
    {
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(this._negate)) {
            // toBeHidden is the exact inverse of toBeVisible: hidden means the renderer is
            // disabled.
            if (!Boo.Lang.Runtime.RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(
                    UnityRuntimeServices.GetProperty(
                        this._actual,
                        "renderer"
                    ),
                    "enabled"
                ))) {
                this.printError(
                    "Expected " + UnityRuntimeServices.GetProperty(this._actual, "name") + " not to be hidden"
                );
                this._failed = true;
            }
            return this;
        }
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(
                UnityRuntimeServices.GetProperty(this._actual, "renderer"),
                "enabled"
            ))) {
            this.printError(
                "Expected " + UnityRuntimeServices.GetProperty(this._actual, "name") + " to be hidden"
            );
            this._failed = true;
        }
        return this;
    }

    /// <summary>
    /// Negation has no reset; every matcher called on this instance afterwards is inverted.
    /// </summary>
    public virtual Matcher not()
    {
        this._negate = true;
        return this;
    }

    /// <summary>
    /// This logs whatever _showErrors says, so it also reports on matchers created by match.
    /// </summary>
    public virtual void toPass()
    {
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(this._failed)) {
            Debug.LogError(
                "Expected to pass but failed"
            );
        }
    }

    public virtual void toFail()
    {
        if (!Boo.Lang.Runtime.RuntimeServices.ToBool(this._failed)) {
            Debug.LogError(
                "Expected to fail but passed"
            );
        }
    }
}
[System.Serializable]
public class Null {
}
[System.Serializable]
public class gunpowder : MonoBehaviour {
    public Func<object, Selector> @_;
    public Func<object, object> loadScene;
    public Func<object, int> beforeEach;
    public Action<object, object> context;
    public Action<object, object> describe;
    public Func<object, Matcher> expect;
    public Func<object, Matcher> match;
    public Func<object, object, int> it;
    /// <summary>
    /// Static so that it survives each scene reload; Start checks it first.
    /// </summary>
    [NonSerialized]
    public static bool testsFinished = false;
    [NonSerialized]
    public static object sceneName = null;
    [NonSerialized]
    public static UnityScript.Lang.Array testsToRun = new UnityScript.Lang.Array();
    [NonSerialized]
    public static UnityScript.Lang.Array beforesToRun = new UnityScript.Lang.Array();

    public gunpowder()
    {
        this.@_ = new Func<object, Selector>(this.select);
        this.loadScene = new Func<object, object>(this.setScene);
        this.beforeEach = new Func<object, int>(this.addBefore);
        this.context = new Action<object, object>(this.runContext);
        this.describe = new Action<object, object>(this.runDescribe);
        this.expect = new Func<object, Matcher>(this.expectActual);
        this.match = new Func<object, Matcher>(this.matchActual);
        this.it = new Func<object, object, int>(this.addTest);
    }

    public virtual void run()
    {
    }

    /// <summary>
    /// When the queue is empty, run registers the specs and the queue is reversed so Pop returns
    /// tests in registration order; registering A then B gives [A,B], reversed to [B,A], so A pops
    /// first. The recursive call then runs that first test at once. If run registers nothing, the
    /// flag is set and the recursion just logs the finish message.
    /// </summary>
    public virtual void Start()
    {
        if (!testsFinished) {
            if (testsToRun.length == 0) {
                this.run();
                if (testsToRun.length == 0) {
                    testsFinished = true;
                }
                testsToRun.Reverse();
                this.Start();
                return;
            }
            // Setting the flag before the last pop means the Start that follows the final reload
            // logs completion instead of calling run again.
            if (testsToRun.length == 1) {
                testsFinished = true;
            }
            object current = testsToRun.Pop();
            // Hooks run in the order they were pushed, so hooks of outer describe blocks run
            // before those of inner ones.
            foreach (object before in UnityRuntimeServices.GetEnumerator(
                         ((Boo.Lang.Hash)current)["befores"]
                     )) {
                Boo.Lang.Runtime.RuntimeServices.InvokeCallable(
                    before,
                    new object[0]
                );
            }
            object test = ((Boo.Lang.Hash)current)["test"];
            Boo.Lang.Runtime.RuntimeServices.InvokeCallable(test, new object[0]);
            // Reloads the scene named by loadScene after every test, so the next Start begins from
            // a freshly loaded scene.
            UnityRuntimeServices.Invoke(
                typeof(Application),
                "LoadLevel",
                new object[] {sceneName},
                typeof(MonoBehaviour)
            );
            return;
        }
        Debug.Log("Finished running specs!");
    }

    public virtual void Main()
    {
    }

    internal Selector select(object selector)
    {
        return new Selector(selector);
    }

    [Boo.Lang.DuckTyped]
    internal object setScene(object name)
    {
        return sceneName = name;
    }

    internal int addBefore(object func)
    {
        return beforesToRun.Push(func);
    }

    /// <summary>
    /// Goes through the describe delegate field rather than runDescribe directly, so reassigning
    /// describe also changes context.
    /// </summary>
    internal void runContext(object name, object func)
    {
        this.describe(name, func);
    }

    /// <summary>
    /// Scopes beforeEach hooks to the block: hooks pushed while func runs are popped afterwards.
    /// With one outer hook and two added inside, finalCount minus initialCount is 2, so two pops
    /// leave the outer hook.
    /// </summary>
    internal void runDescribe(object name, object func)
    {
        int initialCount = beforesToRun.length;
        Boo.Lang.Runtime.RuntimeServices.InvokeCallable(func, new object[0]);
        int finalCount = beforesToRun.length;
        for (int i = 0; i < finalCount - initialCount; i++) {
            beforesToRun.Pop();
        }
    }

    internal Matcher expectActual(object actual)
    {
        return new Matcher(actual, true);
    }

    internal Matcher matchActual(object actual)
    {
        return new Matcher(actual, false);
    }

    /// <summary>
    /// Each entry pairs the test body with a new Array built from beforesToRun at this moment,
    /// which Start later enumerates as the hooks for that test.
    /// </summary>
    internal int addTest(object name, object func)
    {
        return testsToRun.Push(new Boo.Lang.Hash {
            {"befores", new UnityScript.Lang.Array(beforesToRun)},
            {"test", func}
        });
    }
}
