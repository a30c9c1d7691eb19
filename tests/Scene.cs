using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty engine and builds what its scene would hold.</summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        Host.Reset();
    }

    protected static T Make<T>(string name, float x = 0, float y = 0, float z = 0) where T : Component
    {
        var gameObject = new GameObject(name);
        gameObject.transform.position = new Vector3(x, y, z);
        return gameObject.AddComponent<T>();
    }

    protected static Camera MakeCamera(float z = 0)
    {
        Camera camera = Make<Camera>("Main Camera", 0, 0, z);
        camera.gameObject.tag = "MainCamera";
        return camera;
    }
}
