// The engine stand-in and the game keep static state (scenes, PlayerPrefs, serializer caches), as in Unity:
// the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
