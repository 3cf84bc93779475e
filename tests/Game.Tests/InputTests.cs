/*
 * Tests the input layer: Escape quitting through GenericKeybindings, and the InputManager stack of
 * contexts in which only the newest receives input. It also covers BlockComponentCallback removing
 * its own object and the lite label on the version string. Each test starts from a reset world and
 * drives input through the fake engine host.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Input and keys: InputManager contexts, GenericKeybindings, BlockComponentCallback and
/// the lite/full label of GameVersionUtility.
/// </summary>
public class InputTests
{
	public InputTests()
	{
		TestWorld.Reset();
	}

	[Fact]
	public void EscapeQuitsTheGame()
	{
		new GameObject("Client").AddComponent<GenericKeybindings>();

		// Another key does not quit; only Escape sets QuitRequested.
		EngineHost.KeyDown(KeyCode.Space);
		TestWorld.Step();
		Assert.False(EngineHost.QuitRequested);
		EngineHost.KeyDown(KeyCode.Escape);
		TestWorld.Step();
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void TheNewestContextIsCurrentAndRemovingItFallsBackToThePreviousThenToGame()
	{
		// RemoveAllContexts empties the stack yet reports its argument as current: MENU is current
		// while HasContext is false for it.
		InputManager.RemoveAllContexts(InputContext.MENU);
		Assert.Equal(InputContext.MENU, InputManager.GetCurrentContext());
		Assert.False(InputManager.HasContext(InputContext.GAME));
		Assert.False(InputManager.HasContext(InputContext.MENU));

		InputManager.AddInputContext(InputContext.GAME);
		InputManager.AddInputContext(InputContext.OPTIONS);
		InputManager.AddInputContext(InputContext.LOGGING);
		Assert.Equal(InputContext.LOGGING, InputManager.GetCurrentContext());
		InputManager.RemoveInputContext(InputContext.LOGGING);
		Assert.Equal(InputContext.OPTIONS, InputManager.GetCurrentContext());
		InputManager.RemoveInputContext(InputContext.OPTIONS);
		Assert.Equal(InputContext.GAME, InputManager.GetCurrentContext());
		Assert.False(InputManager.HasContext(InputContext.OPTIONS));

		InputManager.AddInputContext(InputContext.TUTORIAL);
		// Removing a context that is not held changes nothing.
		InputManager.RemoveInputContext(InputContext.LOADING);
		Assert.Equal(InputContext.TUTORIAL, InputManager.GetCurrentContext());
		InputManager.RemoveInputContext(InputContext.TUTORIAL);
		// Removing the last context falls back to GAME and logs a warning.
		InputManager.RemoveInputContext(InputContext.GAME);
		Assert.Equal(InputContext.GAME, InputManager.GetCurrentContext());
		Assert.Contains("WARNING: removed only context, reverting back to default", EngineHost.Log);
	}

	[Fact]
	public void InputReachesOnlyTheCurrentContext()
	{
		InputManager.AddInputContext(InputContext.TUTORIAL);
		EngineHost.KeyDown(KeyCode.Space);
		EngineHost.MouseDown(0);
		EngineHost.SetAxis("Horizontal", 1f);

		Assert.True(InputManager.GetKeyDown(KeyCode.Space, InputContext.TUTORIAL));
		Assert.True(InputManager.GetKey(KeyCode.Space, InputContext.TUTORIAL));
		Assert.True(InputManager.GetMouseButtonDown(0, InputContext.TUTORIAL));
		Assert.Equal(1f, InputManager.GetAxis("Horizontal", InputContext.TUTORIAL));
		// The same input read for GAME, which is not current, gives false and 0.
		Assert.False(InputManager.GetKeyDown(KeyCode.Space, InputContext.GAME));
		Assert.False(InputManager.GetKey(KeyCode.Space, InputContext.GAME));
		Assert.False(InputManager.GetMouseButtonDown(0, InputContext.GAME));
		Assert.Equal(0f, InputManager.GetAxis("Horizontal", InputContext.GAME));

		// A frame is stepped before the release, so the release comes in a separate frame from the
		// press.
		TestWorld.Step();
		EngineHost.MouseUp(0);
		Assert.True(InputManager.GetMouseButtonUp(0, InputContext.TUTORIAL));
		Assert.False(InputManager.GetMouseButtonUp(0, InputContext.GAME));
	}

	[Fact]
	public void ABlockCallbackLetsTheOthersRunAndRemovesItsObjectAtTheEndOfTheFrame()
	{
		GameObject block = new GameObject("Block");
		IComponentCallback callback = block.AddComponent<BlockComponentCallback>();

		// Callback returns true, which by the test name lets the other callbacks run, and logs
		// that it is attached.
		Assert.True(callback.Callback());
		Assert.Contains("Callback attached", EngineHost.Log);
		Assert.NotNull(GameObject.Find("Block"));
		TestWorld.Step();
		Assert.Null(GameObject.Find("Block"));
		// Unity's overloaded == treats a destroyed object as null, so this shows that the destroy
		// went through.
		Assert.True(block == null);
	}

	[Fact]
	public void TheVersionLabelSaysLiteOnlyForALiteBuild()
	{
		GameVersionUtility version = new GameObject("Client").AddComponent<GameVersionUtility>();
		version.versionString = "1.3";
		version.isLiteVersion = false;
		Assert.False(GameManager.Version.IsLiteVersion());
		Assert.Equal("1.3", GameManager.Version.GetVersionString());

		version.isLiteVersion = true;
		Assert.True(GameManager.Version.IsLiteVersion());
		// A lite build puts "Lite" and a line break before the version.
		Assert.Equal("Lite\n1.3", GameManager.Version.GetVersionString());

		// A build holding the marker scene is lite whatever the flag says.
		version.isLiteVersion = false;
		EngineHost.RegisterScene("INCLUDE-IN-LITE-BUILD", () => { });
		Assert.Equal("Lite\n1.3", GameManager.Version.GetVersionString());
	}
}
