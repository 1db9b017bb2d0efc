using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Puts vehicles together from their items: the body model (Resources, the vehicle's ItemPath) as the child "Car"
/// of the garage vehicle (tag "Vehicles"), the wheels item's model as the child "Wheels", and the skin texture
/// (a PNG under persistentDataPath, the skin's ItemPath) on the body's material.
/// </summary>
public static class VehicleLoader
{
    public const string VEHICLES_TAG = "Vehicles";
    private const string BODY = "Car";
    private const string WHEELS = "Wheels";

    /// <summary>
    /// Replaces the garage vehicle with this one; gives its body model, null when the model is not there.
    /// </summary>
    public static GameObject LoadVehicle(Vehicle vehicle, out GameObject body)
    {
        GameObject previous = GameObject.FindGameObjectWithTag(VEHICLES_TAG);
        GameObject model = Resources.Load(vehicle.ItemPath, typeof(GameObject)) as GameObject;
        if (model == null)
        {
            body = null;
            return null;
        }

        GameObject car = new GameObject(vehicle.Model);
        car.tag = VEHICLES_TAG;
        if (previous != null)
        {
            car.transform.position = previous.transform.position;
            car.transform.rotation = previous.transform.rotation;
            UnityEngine.Object.Destroy(previous);
        }

        body = Attach(model, BODY, car);
        if (body.renderer == null)
        {
            // the body carries the skin's material
            body.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        }
        return car;
    }

    /// <summary>
    /// The wheels the player has applied to this vehicle, or its base wheels.
    /// </summary>
    public static void LoadWheels(Player player, Vehicle vehicle, GameObject car)
    {
        Item wheels = new PlayerDAO().GetAppliedItemByCategory(player, vehicle, new CategoryDAO().GetWheelCategory());
        if (wheels == null)
        {
            LoadBaseWheels(vehicle, car);
        }
        else
        {
            LoadWheels(wheels, car);
        }
    }

    public static void LoadBaseWheels(Vehicle vehicle, GameObject car)
    {
        LoadWheels(new VehicleDAO().GetBaseWheel(vehicle), car);
    }

    private static void LoadWheels(Item wheels, GameObject car)
    {
        if (wheels == null || car == null)
        {
            return;
        }
        Transform old = car.transform.Find(WHEELS);
        if (old != null)
        {
            UnityEngine.Object.Destroy(old.gameObject);
        }
        GameObject model = Resources.Load(wheels.ItemPath, typeof(GameObject)) as GameObject;
        if (model != null)
        {
            Attach(model, WHEELS, car);
        }
    }

    /// <summary>
    /// A skin on the garage vehicle.
    /// </summary>
    public static void LoadVehicleSkin(Item skin, bool withReflection)
    {
        LoadVehicleSkin(null, skin, null, withReflection, false);
    }

    /// <summary>
    /// A skin (the vehicle's default skin when null) on the garage vehicle.
    /// </summary>
    public static void LoadVehicleSkin(Vehicle vehicle, Item skin, bool withReflection)
    {
        LoadVehicleSkin(vehicle, skin, null, withReflection, false);
    }

    public static void LoadVehicleSkin(Vehicle vehicle, Item skin, GameObject car)
    {
        LoadVehicleSkin(vehicle, skin, car, false, false);
    }

    /// <summary>
    /// A skin (the vehicle's default skin when null) on a vehicle (the garage vehicle when null).
    /// </summary>
    public static void LoadVehicleSkin(Vehicle vehicle, Item skin, GameObject car, bool withReflection, bool generateMipmaps)
    {
        if (skin == null && vehicle != null)
        {
            skin = new VehicleDAO().GetDefaultSkin(vehicle);
        }
        Texture2D texture = LoadSkinTexture(skin, generateMipmaps);
        ApplySkin(car, texture, withReflection);
    }

    /// <summary>
    /// The vehicle's default skin (the paintshop's base) on a vehicle (the garage vehicle when null).
    /// </summary>
    public static void LoadVehicleDefaultSkin(Vehicle vehicle, GameObject car, bool withReflection, Action<Texture2D> onLoaded)
    {
        Texture2D texture = LoadSkinTexture(new VehicleDAO().GetDefaultSkin(vehicle), false);
        ApplySkin(car, texture, withReflection);
        if (onLoaded != null)
        {
            onLoaded(texture);
        }
    }

    /// <summary>
    /// One of the vehicle's skins, chosen at random.
    /// </summary>
    public static void LoadVehicleSkinRandomly(Vehicle vehicle, GameObject car, bool withReflection, bool generateMipmaps)
    {
        List<Skin> skins = new VehicleDAO().GetVehicleSkins(vehicle);
        Item skin = skins.Count > 0 ? skins[UnityEngine.Random.Range(0, skins.Count)] : null;
        LoadVehicleSkin(vehicle, skin, car, withReflection, generateMipmaps);
    }

    /// <summary>
    /// The reflection of the vehicle's materials, made once per vehicle.
    /// </summary>
    public static DynamicReflection2 SetupReflection(GameObject vehicle, int size)
    {
        DynamicReflection2 reflection = vehicle.GetComponent<DynamicReflection2>();
        if (reflection == null)
        {
            reflection = vehicle.AddComponent<DynamicReflection2>();
        }
        reflection.materialList = FindReflexionMaterials(vehicle).ToArray();
        return reflection;
    }

    /// <summary>
    /// The materials of the vehicle's renderers.
    /// </summary>
    public static List<Material> FindReflexionMaterials(GameObject vehicle)
    {
        List<Material> materials = new List<Material>();
        foreach (Renderer renderer in vehicle.GetComponentsInChildren<Renderer>())
        {
            materials.Add(renderer.material);
        }
        return materials;
    }

    private static GameObject Attach(GameObject model, string name, GameObject car)
    {
        GameObject part = (GameObject)UnityEngine.Object.Instantiate(model, car.transform.position, car.transform.rotation);
        part.name = name;
        part.transform.parent = car.transform;
        return part;
    }

    private static Texture2D LoadSkinTexture(Item skin, bool generateMipmaps)
    {
        if (skin == null)
        {
            return null;
        }
        string path = Path.Combine(Application.persistentDataPath, skin.ItemPath).Replace('\\', '/');
        if (!File.Exists(path))
        {
            Debug.LogWarning("Skin texture not found: " + path);
            return null;
        }
        return TextureLoader.Load(path, generateMipmaps);
    }

    private static void ApplySkin(GameObject car, Texture2D texture, bool withReflection)
    {
        if (car == null)
        {
            car = GameObject.FindGameObjectWithTag(VEHICLES_TAG);
        }
        if (car == null)
        {
            return;
        }
        Transform body = car.transform.Find(BODY);
        Renderer renderer = (body != null ? body.gameObject : car).renderer;
        if (renderer != null && texture != null)
        {
            renderer.material.mainTexture = texture;
        }
        if (withReflection)
        {
            SetupReflection(car, 256);
        }
    }
}
