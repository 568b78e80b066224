// Stand-in for the Unity engine (UnityEngine assembly): plain working bodies for the engine types and members the game's scripts call.
// Core/ holds the engine core: objects and components with their lifecycle, the player loop stepped by the host (Core/Host.cs),
// coroutines, Transform math, math structs, Time, Input, Debug, Application, Resources and SceneManager. Surface/ holds the rest of
// the surface (UI, TMPro, audio, rendering, physics, animation, GUI, WWW and asset bundles), which keeps the values set on it.
