// Test support: each test starts from a reset engine, fresh game statics and its own PlayerPrefs file.
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
	protected readonly string prefsFile;

	protected GameTest() {
		prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
		Engine.EchoLog = false;
		Engine.Reset();
		ResetGameStatics();
	}

	public void Dispose() {
		Engine.Reset();
		File.Delete(prefsFile);
	}

	// The game keeps state in statics for the life of the program; a test starts it anew.
	static void ResetGameStatics() {
		foreach (Type t in typeof(Game).Assembly.GetTypes()) {
			if (t.ContainsGenericParameters) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
			if (t.TypeInitializer != null) RunAgain(t.TypeInitializer);
		}
	}

	// Invoking a type initializer through reflection does nothing once it has run, so its code is
	// called through its function pointer.
	static void RunAgain(ConstructorInfo typeInitializer) {
		var method = new DynamicMethod("cctor", typeof(void), Type.EmptyTypes, typeof(GameTest).Module, true);
		ILGenerator il = method.GetILGenerator();
		il.Emit(OpCodes.Ldc_I8, (long)typeInitializer.MethodHandle.GetFunctionPointer());
		il.Emit(OpCodes.Conv_I);
		il.EmitCalli(OpCodes.Calli, CallingConventions.Standard, typeof(void), Type.EmptyTypes, null);
		il.Emit(OpCodes.Ret);
		method.Invoke(null, null);
	}

	// Restarts the program: what was saved stays in the PlayerPrefs file.
	protected void Relaunch() {
		PlayerPrefs.Save();
		Engine.Reset();
		ResetGameStatics();
	}

	protected static bool Logged(string part) {
		return Engine.Logs.Exists(l => l.Contains(part));
	}
}
