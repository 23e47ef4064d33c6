/*
 * Spawns particle effects at grid cells and shakes a set of scene objects. Most effects build
 * ParticleSystem.Particle values by hand: the position comes from GetPostitionByItemCoords, size,
 * colour and lifetime come from the target system's start settings, and each particle is then
 * passed to Emit. For the shake, PrepareTransforms reparents ObjectsToShake under ShakePoint,
 * Update jitters ShakePoint for SHAKE_TIME seconds, and ReleaseTransforms then restores the
 * parents and local positions before the stored callback runs. Lightning is handed to
 * EmmiterController cells reached through BubbleEmmiters.
 */
using System;
using UnityEngine;

public class FieldParticlesController : MonoBehaviour
{
    /// <summary>
    /// Length of the shake in seconds; Update counts _timer up to this value.
    /// </summary>
    private const float SHAKE_TIME = 1f;
    
    /// <summary>
    /// Indexed by row J, and each row's Cell array by column I, as EmmitLigtning uses them.
    /// </summary>
    public EmmiterLine[] BubbleEmmiters;
    
    public ParticleSystem Bubbles;
    public ParticleSystem Explode;
    
    public Transform MainFieldParent;
    
    public ParticleSystem[] Jar1;
    public ParticleSystem[] Jar2;
    
    public ParticleSystem[] Aquarium1;
    public ParticleSystem[] Aquarium2;
    
    public ParticleSystem[] Conch;
    public Transform ShakePoint;
    
    public Transform[] ObjectsToShake;
    /// <summary>
    /// Parallel to ObjectsToShake: PrepareTransforms fills these arrays and ReleaseTransforms reads
    /// them back.
    /// </summary>
    Transform[] _parents;
    Vector3[] _defaultPos;
    
    /// <summary>
    /// ShakePoint's local position before shaking. Each frame's jitter is measured from here rather
    /// than from the last frame, so the shake does not drift.
    /// </summary>
    Vector3 _defaultLocalPosition;
    
    private void Start()
    {
        
    }
    
    bool _isShake;
    float _timer;
    Action _callback;
    
    void PrepareTransforms()
    {
        _parents = new Transform[ObjectsToShake.Length];
        _defaultPos = new Vector3[ObjectsToShake.Length];
        
        for (int i = 0; i < ObjectsToShake.Length; i++)
        {
            _parents[i] = ObjectsToShake[i].parent;
            _defaultPos[i] = ObjectsToShake[i].transform.localPosition;
            // Setting parent keeps the world position, so the objects stay put until ShakePoint
            // moves, and then they move with it.
            ObjectsToShake[i].parent = ShakePoint;
        }
        
        _defaultLocalPosition = ShakePoint.localPosition;
    }
    
    void ReleaseTransforms()
    {
        for (int i = 0; i < ObjectsToShake.Length; i++)
        {
            ObjectsToShake[i].parent = _parents[i];
            // The objects are put back at their recorded local positions, because the
            // world-preserving reparent would otherwise leave them where the last jitter frame put
            // them.
            ObjectsToShake[i].localPosition = _defaultPos[i];
        }
    }
    
    public void ShowEffect()
    {
        
    }
    
    private void Update()
    {
        if (_isShake)
        {
            // The integer Range overload gives each axis a whole-number offset from -50 to 49.
            Vector3 target = _defaultLocalPosition + new Vector3(
                UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50) );
            
            // The step is capped at deltaTime*500. At 60 fps that is about 8.3 units, so a random
            // target 40 units away yields only an 8.3-unit displacement from the rest position.
            ShakePoint.transform.localPosition = Vector3.MoveTowards(_defaultLocalPosition,
                target, Time.deltaTime*500f);
            
            // The timer is checked before it is incremented, so the shake ends on the first frame
            // after _timer reaches one second.
            if (_timer < SHAKE_TIME)
            {
                _timer += Time.deltaTime;   
            }
            else
            {
                _isShake = false;
                _timer = 0f;
                ReleaseTransforms();
                // Runs the callback stored by the latest ShowEchinusEffect call, after the objects
                // are back under their own parents.
                _callback();
            }
        }
    }
    
    /// <summary>
    /// Starts the shake and emits two large explosion particles plus 50 bubbles. The callback is
    /// stored at the end, but Update can read it no earlier than the next frame, so the order is
    /// harmless. Calling this again mid-shake keeps the parents recorded by the first call.
    /// </summary>
    public void ShowEchinusEffect(ItemCoords coords, Action callback)
    {
        // Preparing again mid-shake would record ShakePoint as each object's parent and capture
        // their jittered positions.
        if (!_isShake)
            PrepareTransforms();
        _isShake = true;
        var pos = GetPostitionByItemCoords(coords);
        // The explosion and bubbles are offset 50 units along negative z from the cell position.
        pos = pos - new Vector3(0f, 0f, 50f);
        
        for (int i = 0; i < 2; i++)
        {
            var p = new ParticleSystem.Particle();
            p.position = pos;
            p.size = UnityEngine.Random.Range(500f,700f);
            p.color = Color.white;
            // The rotation is a random angle in degrees between 0 and 359.
            p.rotation = UnityEngine.Random.Range(0f, 359f);
            p.startLifetime = Explode.startLifetime;
            p.lifetime = Explode.startLifetime;
            
            Explode.Emit(p);
        }
        
        for (int i = 0; i < 50; i++)
        {
            // The integer Range overload makes the offsets whole units from -20 to 19.
            float offX = UnityEngine.Random.Range(-20,20);
            float offY = UnityEngine.Random.Range(-20,20);
            Vector3 offset = new Vector3(offX, offY, 0f);
            var p = new ParticleSystem.Particle();
            p.position = pos + offset;
            p.size = UnityEngine.Random.Range(30f,40f);
            p.startLifetime =Bubbles.startLifetime;
            p.color = Bubbles.startColor;
            p.rotation = Bubbles.startRotation;
            p.lifetime = Bubbles.startLifetime;
            
            // The y range uses the float overload because its max is 1f. The direction is then
            // scaled by an integer speed from 300 to 499, so the speed can reach about 1.41*499.
            p.velocity = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1, 1f), 0f)*
                        UnityEngine.Random.Range(300, 500);
            
            Bubbles.Emit(p);
        }
        
        _callback = callback;
    }
    
    /// <summary>
    /// Works like the bubble part of ShowEchinusEffect, with three differences: 10 particles, speed
    /// taken from Bubbles.startSpeed, and no z offset or shake.
    /// </summary>
    public void EmmitBuubles(ItemCoords coords)
    {
        var pos = GetPostitionByItemCoords(coords);
        
        for (int i = 0; i < 10; i++)
        {
            float offX = UnityEngine.Random.Range(-20,20);
            float offY = UnityEngine.Random.Range(-20,20);
            Vector3 offset = new Vector3(offX, offY, 0f);
            var p = new ParticleSystem.Particle();
            p.position = pos + offset;
            p.size = UnityEngine.Random.Range(30f,40f);
            p.startLifetime =Bubbles.startLifetime;
            p.color = Bubbles.startColor;
            p.rotation = Bubbles.startRotation;
            p.lifetime = Bubbles.startLifetime;
            
            p.velocity = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1, 1f), 0f)*
                        Bubbles.startSpeed;
            
            Bubbles.Emit(p);
        }
    }
    
    private Vector3 GetPostitionByItemCoords(ItemCoords coords)
    {
        float xPos = coords.I*Constants.CELL_SIZE;
        float yPos = -coords.J*Constants.CELL_SIZE;
        
        return new Vector3(xPos, yPos, 0f);
    }
    
    /// <summary>
    /// Emits one particle from each of Jar1's first three systems, so Jar1 needs at least three
    /// entries. Their directions are up at 90 to 120, down-right and left.
    /// </summary>
    public void EmmitJar1(ItemCoords coords)
    {
        var pos = GetPostitionByItemCoords(coords);
        
        var p1 = new ParticleSystem.Particle();
        p1.position = pos;
        p1.size = Jar1[0].startSize;
        p1.color = Jar1[0].startColor;
        p1.startLifetime = Jar1[0].startLifetime;
        p1.lifetime =Jar1[0].startLifetime;
        p1.velocity = Vector3.up*UnityEngine.Random.Range(90f, 120f);
        
        
        var p2 = new ParticleSystem.Particle();
        p2.position = pos;
        p2.size = Jar1[1].startSize;
        p2.color = Jar1[1].startColor;
        p2.startLifetime = Jar1[1].startLifetime;
        p2.lifetime =Jar1[1].startLifetime;
        // The vector (1,-1,0) is not normalised, so a factor of 60 gives a speed of about 84.9.
        p2.velocity = new Vector3(1f, -1f, 0f)*60;
        
        
        var p3 = new ParticleSystem.Particle();
        p3.position = pos;
        p3.size = Jar1[2].startSize;
        p3.color = Jar1[2].startColor;
        p3.startLifetime = Jar1[2].startLifetime;
        p3.lifetime =Jar1[2].startLifetime;
        p3.velocity = Vector3.left*80;
        
        
        Jar1[0].Emit(p1);
        Jar1[1].Emit(p2);
        Jar1[2].Emit(p3);
    }
    
    /// <summary>
    /// Follows the same three-particle pattern as EmmitJar1, but draws on the Jar2 systems.
    /// </summary>
    public void EmmitJar2(ItemCoords coords)
    {
        var pos = GetPostitionByItemCoords(coords);
        
        var p1 = new ParticleSystem.Particle();
        p1.position = pos;
        p1.size = Jar2[0].startSize;
        p1.color = Jar2[0].startColor;
        p1.startLifetime = Jar2[0].startLifetime;
        p1.lifetime =Jar2[0].startLifetime;
        p1.velocity = Vector3.up*UnityEngine.Random.Range(90f, 120f);
        
        
        var p2 = new ParticleSystem.Particle();
        p2.position = pos;
        p2.size = Jar2[1].startSize;
        p2.color = Jar2[1].startColor;
        p2.startLifetime = Jar2[1].startLifetime;
        p2.lifetime =Jar2[1].startLifetime;
        p2.velocity = new Vector3(1f, -1f, 0f)*60;
        
        
        var p3 = new ParticleSystem.Particle();
        p3.position = pos;
        p3.size = Jar2[2].startSize;
        p3.color = Jar2[2].startColor;
        p3.startLifetime = Jar2[2].startLifetime;
        p3.lifetime =Jar2[2].startLifetime;
        p3.velocity = Vector3.left*80;
        
        
        Jar2[0].Emit(p1);
        Jar2[1].Emit(p2);
        Jar2[2].Emit(p3);
    }
    
    /// <summary>
    /// Needs four systems and sends one particle along each diagonal. Because (up+left)/2 has
    /// length about 0.707, a factor of 90 to 120 yields speeds of about 64 to 85.
    /// </summary>
    public void EmmitAquarium1(ItemCoords coords)
    {
        var pos = GetPostitionByItemCoords(coords);
        
        var p1 = new ParticleSystem.Particle();
        p1.position = pos;
        p1.size = Aquarium1[0].startSize;
        p1.color = Aquarium1[0].startColor;
        p1.startLifetime = Aquarium1[0].startLifetime;
        p1.lifetime =Aquarium1[0].startLifetime;
        p1.velocity = (Vector3.up+Vector3.left)/2f*UnityEngine.Random.Range(90f, 120f);
        
        
        var p2 = new ParticleSystem.Particle();
        p2.position = pos;
        p2.size = Aquarium1[1].startSize;
        p2.color = Aquarium1[1].startColor;
        p2.startLifetime = Aquarium1[1].startLifetime;
        p2.lifetime =Aquarium1[1].startLifetime;
        p2.velocity = (Vector3.up+Vector3.right)/2f*70;
        
        var p3 = new ParticleSystem.Particle();
        p3.position = pos;
        p3.size = Aquarium1[2].startSize;
        p3.color = Aquarium1[2].startColor;
        p3.startLifetime = Aquarium1[2].startLifetime;
        p3.lifetime =Aquarium1[2].startLifetime;
        p3.velocity = (Vector3.down+Vector3.right)/2f*60;

        
        var p4 = new ParticleSystem.Particle();
        p4.position = pos;
        p4.size = Aquarium1[3].startSize;
        p4.color = Aquarium1[3].startColor;
        p4.startLifetime = Aquarium1[3].startLifetime;
        p4.lifetime =Aquarium1[3].startLifetime;
        p4.velocity = (Vector3.down+Vector3.left)/2f*60;
        
        
        Aquarium1[0].Emit(p1);
        Aquarium1[1].Emit(p2);
        Aquarium1[2].Emit(p3);
        Aquarium1[3].Emit(p4);
    }
    
    public void EmmitLigtning(ItemCoords coords, LightType type)
    {
        switch(type)
        {
            case LightType.Cross:
                BubbleEmmiters[coords.J].Cell[0].PlayLighting(LightType.Horizontal);
                BubbleEmmiters[0].Cell[coords.I].PlayLighting(LightType.Vertical);
                break;
            case LightType.Horizontal:
                BubbleEmmiters[coords.J].Cell[0].PlayLighting(type);
                break;
            case LightType.Vertical:
                BubbleEmmiters[0].Cell[coords.I].PlayLighting(type);
                break;
        }
    }
    
    /// <summary>
    /// conchLevel picks which systems emit: level 1 uses 0 to 3, level 2 uses 0 and 5 to 7, level 3
    /// uses 4 to 7, and other values emit nothing. Only size is overwritten from the emitting
    /// system; colour and lifetime stay from systems 0 to 3, so levels 2 and 3 need eight entries.
    /// </summary>
    public void EmmitConch(ItemCoords coords, int conchLevel)
    {
        var pos = GetPostitionByItemCoords(coords);

        var p1 = new ParticleSystem.Particle();
        p1.position = pos;
        p1.size = Conch[0].startSize;
        p1.color = Conch[0].startColor;
        p1.startLifetime = Conch[0].startLifetime;
        p1.lifetime =Conch[0].startLifetime;
        p1.velocity = (Vector3.up+Vector3.left)/2f*UnityEngine.Random.Range(90f, 120f);
        
        
        var p2 = new ParticleSystem.Particle();
        p2.position = pos;
        p2.size = Conch[1].startSize;
        p2.color = Conch[1].startColor;
        p2.startLifetime = Conch[1].startLifetime;
        p2.lifetime =Conch[1].startLifetime;
        p2.velocity = (Vector3.up+Vector3.right)/2f*70;
        
        var p3 = new ParticleSystem.Particle();
        p3.position = pos;
        p3.size = Conch[2].startSize;
        p3.color = Conch[2].startColor;
        p3.startLifetime = Conch[2].startLifetime;
        p3.lifetime =Conch[2].startLifetime;
        p3.velocity = (Vector3.down+Vector3.right)/2f*60;

        
        var p4 = new ParticleSystem.Particle();
        p4.position = pos;
        p4.size = Conch[3].startSize;
        p4.color = Conch[3].startColor;
        p4.startLifetime = Conch[3].startLifetime;
        p4.lifetime =Conch[3].startLifetime;
        p4.velocity = (Vector3.down+Vector3.left)/2f*60;
        
        
        if (conchLevel == 1)
        {
            Conch[0].Emit(p1);
            Conch[1].Emit(p2);
            Conch[2].Emit(p3);
            Conch[3].Emit(p4);
        }
        if (conchLevel == 2)
        {
            p2.size = Conch[5].startSize;
            p3.size = Conch[6].startSize;
            p4.size = Conch[7].startSize;
            Conch[0].Emit(p1);
            Conch[5].Emit(p2);
            Conch[6].Emit(p3);
            Conch[7].Emit(p4);
        }
        
        if (conchLevel == 3)
        {
            p1.size = Conch[4].startSize;
            p2.size = Conch[5].startSize;
            p3.size = Conch[6].startSize;
            p4.size = Conch[7].startSize;
            Conch[4].Emit(p1);
            Conch[5].Emit(p2);
            Conch[6].Emit(p3);
            Conch[7].Emit(p4);
        }
    }
}

/// <summary>
/// Wrapping each row in a serializable class lets the inspector edit the two-level BubbleEmmiters
/// grid.
/// </summary>
[Serializable]
public class EmmiterLine
{
    public EmmiterController[] Cell;
}
