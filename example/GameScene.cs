using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board scene: the field and its generator, the tile pool with the fish prefab, the goals panel, the
/// particle controllers, the boosters, the field GUI and the lives panel, joined as the game's code reads them.
/// </summary>
public static class GameScene
{
    static T Add<T>(string name, Transform parent = null) where T : Component { return Scenes.Add<T>(name, parent); }

    /// <summary>A prefab: outside the scene, a tile with its collider for the pointer.</summary>
    static GameObject Prefab<T>(string name, Dictionary<string, int> lengths = null) where T : Component
    {
        return Engine.BuildAsset(() =>
        {
            GameObject go = new GameObject(name);
            T main = go.AddComponent<T>();
            go.AddComponent<BoxCollider>();
            Engine.FillPlaceholders(main, lengths ?? new Dictionary<string, int>());
            return go;
        });
    }

    public static void Build()
    {
        FieldController field = Add<FieldController>("FieldController");
        FieldGenerator generator = Add<FieldGenerator>("FieldGenerator");
        TilePoolController pool = Add<TilePoolController>("TilePool");
        Transform fieldParent = new GameObject("FieldParent").transform;
        field.FieldGenerator = generator;
        field.PoolController = pool;
        field.FieldParent = fieldParent;
        generator.FieldController = field;
        generator.PoolController = pool;
        generator.FieldParent = fieldParent;
        pool.TilePrefab = Prefab<Fish>("Fish");
        generator.HolePrefab = Prefab<Hole>("Hole");
        generator.JarPrefab = Prefab<Jar>("Jar");
        generator.BootPrefab = Prefab<Boot>("Boot");
        generator.BottlePrefab = Prefab<Bottle>("Bottle");
        generator.WheelPrefab = Prefab<Wheel>("Wheel");
        generator.AnchorPrefab = Prefab<FieldAnchor>("Anchor");
        generator.TurtlePrefab = Prefab<Turtle>("Turtle");
        generator.CoralPrefab = Prefab<Coral>("Coral");

        TaskController task = Add<TaskController>("TaskController");
        TaskPanelController panel = task.gameObject.AddComponent<TaskPanelController>();
        TaskPanelNode[] nodes = new TaskPanelNode[3];
        for (int i = 0; i < nodes.Length; i++) nodes[i] = Add<TaskPanelNode>("TaskNode" + i, task.transform);
        Scenes.Set(panel, "nodes", nodes);
        task.FieldController = field;
        field.TaskController = task;
        task.ParticlesController = Add<TaskParticlesController>("TaskParticles");
        TaskParticlesPoolController particlePool = Add<TaskParticlesPoolController>("TaskParticlesPool");
        task.ParticlesController.PoolController = particlePool;
        particlePool.ParticlePrefab = Prefab<TaskParticle>("TaskParticle");
        particlePool.ParticlePointsPrefab = Prefab<TaskParticlePoints>("TaskParticlePoints", new Dictionary<string, int> { { "Numbers", 4 } });

        FieldParticlesController particles = Add<FieldParticlesController>("FieldParticles");
        field.ParticlesController = particles;
        particles.BubbleEmmiters = new EmmiterLine[Constants.FIELD_SIZE];
        for (int row = 0; row < particles.BubbleEmmiters.Length; row++)
        {
            particles.BubbleEmmiters[row] = new EmmiterLine { Cell = new EmmiterController[Constants.FIELD_SIZE] };
            for (int col = 0; col < Constants.FIELD_SIZE; col++)
                particles.BubbleEmmiters[row].Cell[col] = Emmiter("Emmiter" + row + col, particles.transform);
        }
        particles.Jar1 = new ParticleSystem[3];
        particles.Jar2 = new ParticleSystem[3];
        particles.Conch = new ParticleSystem[Constants.FIELD_SIZE];

        FieldTutorialsContoller tutorials = Add<FieldTutorialsContoller>("Tutorials");
        Scenes.Set(tutorials, "_fc", field);
        field.TutorialsContoller = tutorials;
        BonusesController bonuses = Add<BonusesController>("Bonuses");
        tutorials.BonusesController = bonuses;
        bonuses.FieldController = field;
        bonuses.TutorialController = tutorials;
        bonuses.Hoop = Add<Hoop>("Hoop", fieldParent);
        bonuses.Hoop.FieldController = field;
        bonuses.Hoop.Animator = bonuses.Hoop.gameObject.AddComponent<Animator>();
        bonuses.Hoop.Animator.Events["isPlayed"] = new List<KeyValuePair<float, string>>
        {
            new KeyValuePair<float, string>(0.5f, "OnUseAnimation"), new KeyValuePair<float, string>(1.5f, "OnAnimationEnds")
        };
        bonuses.Dolphin = Add<Dolphin>("Dolphin", fieldParent);
        bonuses.Dolphin.FieldController = field;
        field.Tornado = Add<Tornado>("Tornado", fieldParent);
        field.phrase = Add<PhraseController>("Phrase");

        FieldGUIController gui = Add<FieldGUIController>("FieldGUI");
        Scenes.Set(gui, "taskPanelController", panel);
        Scenes.Set(gui, "offerButton", Add<OfferButtonController>("OfferButton", gui.transform));
        LivesPanelController lives = Add<LivesPanelController>("LivesPanel");
        lives.TaskController = task;
        lives.FakeInfo = true;
        Add<tk2dCameraAnchor>("Anchor (UpperCenter)");
        Add<Camera>("Main Camera").tag = "MainCamera";
    }

    static EmmiterController Emmiter(string name, Transform parent)
    {
        EmmiterController emmiter = Add<EmmiterController>(name, parent);
        LightingEffectController lighting = Add<LightingEffectController>("Lighting", emmiter.transform);
        emmiter.LightingController = lighting;
        lighting.Right = Effect("Right", lighting.transform);
        lighting.RightUp = Effect("RightUp", lighting.transform);
        lighting.Up = Effect("Up", lighting.transform);
        lighting.UpLeft = Effect("UpLeft", lighting.transform);
        lighting.Left = Effect("Left", lighting.transform);
        lighting.LeftDown = Effect("LeftDown", lighting.transform);
        lighting.Down = Effect("Down", lighting.transform);
        lighting.DownRight = Effect("DownRight", lighting.transform);
        return emmiter;
    }

    static LightingEffect Effect(string name, Transform parent)
    {
        LightingEffect effect = Add<LightingEffect>(name, parent);
        effect.Rnderer = effect.gameObject.AddComponent<MeshRenderer>();
        effect.gameObject.AddComponent<tk2dSpriteAnimator>();
        return effect;
    }
}
