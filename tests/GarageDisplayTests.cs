// Garage display: the menu camera's positions per screen, the garage bike and rider
// rebuilt when the selection changes, the dealer's showroom bike, the decal view points, the
// colour picker's live paint, and the gyro tilt.
using OBRIFEN;
using UnityEngine;
using Xunit;

public class GarageDisplayTests : GameTest
{
    const string Menu = "Game/UI/Menu/";

    void Tap(params string[] paths) { foreach (string p in paths) Run("send " + Menu + p + " OnClick"); }
    static Transform Camera { get { return Singleton<MonsterMenuCamera>.Instance.transform; } }
    static VehicleDatabase Bikes { get { return Profile.vehicleDatabase; } }

    /// <summary>The one model under a garage spot (the last child: a replaced one goes at the frame's end).</summary>
    GameObject Model(string spot)
    {
        Transform t = Obj("Garage/BikeMenu/" + spot).transform;
        return t.GetChild(t.childCount - 1).gameObject;
    }

    static float Angle(Quaternion a, Quaternion b)
    {
        float dot = Mathf.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);
        return 2f * Mathf.Acos(Mathf.Min(1f, dot)) * Mathf.Rad2Deg;
    }

    static bool Visible(GameObject model) { return model.GetComponentInChildren<SkinnedMeshRenderer>().enabled; }

    public override void Dispose()
    {
        Input.gyro.attitude = Quaternion.identity;
        base.Dispose();
    }

    /// <summary>A player past the tutorials with the given bikes (the first equipped), in the garage.</summary>
    void BootGarage(params string[] bikes)
    {
        Boot();
        PastTheTutorials();
        foreach (string b in bikes) Bikes.UnlockVehicle(b);
        Bikes.EquipVehicle(bikes[0]);
        Profile.economy.AwardCash(5000);
        Tap("Start/Play");
        Run("wait 1.2");
    }

    [Fact]
    public void TheGarageShowsTheEquippedBikeAndRiderAndTheCameraFollowsTheScreens()
    {
        BootGarage("Bike01", "Bike07");
        Assert.Equal(MenuMainScript.MenuState.MonsterSelected, Singleton<MenuMainScript>.Instance.menuState);
        GameObject bike = Model("BikePosition");
        Assert.StartsWith("PreMotobike01", bike.name);
        Assert.True(Visible(bike));
        Assert.StartsWith("PrePlayerMonster", Model("BikerPosition").name);
        Assert.Same(Obj("Garage/CameraPositions/Garage").transform, Camera.parent);
        Assert.Equal(new Vector3(0, 0, -10), Camera.localPosition);

        // Another bike is equipped: the garage builds it, hidden for a second while it takes its pose.
        Bikes.EquipVehicle("Bike07");
        Run("wait 0.1");
        Assert.True(bike == null);
        bike = Model("BikePosition");
        Assert.StartsWith("PreMotobike07", bike.name);
        Assert.False(Visible(bike));
        Run("wait 1");
        Assert.True(Visible(bike));

        // The dealer shows its pick on the showroom spot, with the camera there.
        Tap("GarageButtons/Dealer");
        Run("wait 0.2");
        Assert.Same(Obj("Garage/CameraPositions/Showroom").transform, Camera.parent);
        Assert.NotNull(ShowRoomBike.instance);
        Run("wait 1.5");
        Tap("BikeDealer/Bikes/Wrap/Bike2");
        Run("wait 0.1");
        GameObject shown = FindShowroomBike();
        Assert.Equal(Obj("Garage/Showroom").transform.position, shown.transform.position);
        Assert.False(Visible(shown));
        Run("wait 1.1");
        Assert.True(Visible(shown));
    }

    /// <summary>The bike ShowRoomBike placed on its spot (it is not parented to it).</summary>
    GameObject FindShowroomBike()
    {
        foreach (VehicleComponent v in Object.FindObjectsOfType<VehicleComponent>())
            if (v.transform.position == Obj("Garage/Showroom").transform.position) return v.gameObject;
        return null;
    }

    [Fact]
    public void CustomizingMovesTheCameraToEachPartAndTheDecalToTheBikesViewPoint()
    {
        BootGarage("Bike01");
        Tap("GarageButtons/Customize", "Customize/TabDecal", "Customize/Decals/Decal1");
        Assert.Same(Obj("Garage/DecalViewPoints/Bike01").transform, Camera.parent);
        Assert.Equal(new Vector3(0, 0, -5), Camera.localPosition);
        Tap("Customize/TabCostume", "Customize/MonsterCustomizeCostumes2/Wrap/Costume1");
        Assert.Same(Obj("Garage/CameraPositions/CustomCostume").transform, Camera.parent);
        Assert.Equal(new Vector3(0, 0, -4), Camera.localPosition);

        // A bike without a view point of its own has the decal spot's view.
        Object.DestroyImmediate(Obj("Garage/DecalViewPoints/Bike01"));
        Tap("Customize/TabDecal", "Customize/Decals/Decal1");
        Assert.Same(Obj("Garage/CameraPositions/CustomDecal").transform, Camera.parent);
    }

    [Fact]
    public void ACostumeTriedOnRebuildsTheRiderHiddenUntilPosed()
    {
        BootGarage("Bike01");
        GameObject rider = Model("BikerPosition");
        Tap("GarageButtons/Customize", "Customize/TabCostume", "Customize/MonsterCustomizeCostumes2/Wrap/Costume1");
        Run("wait 0.1");
        Assert.True(rider == null);
        Assert.False(Visible(Model("BikerPosition")));
        Run("wait 1");
        Assert.True(Visible(Model("BikerPosition")));
    }

    [Fact]
    public void ThePickerPaintsTheBikeWhileTouchedAndLeavingRevertsIt()
    {
        BootGarage("Bike01");
        Tap("GarageButtons/Customize", "Customize/TabPaint");
        MonsterColorPicker picker = Singleton<MonsterColorPicker>.Instance;
        Color stored = Bikes.GetActiveVehicleProfile().colorRed;
        Assert.Equal(stored, picker.currentColor);

        // On the picker the colour under the finger paints the bike's body at once; it is not
        // kept until bought.
        Run("touch 640 360", "wait 0.1", "release");
        Assert.NotEqual(stored, picker.currentColor);
        Assert.Equal(picker.currentColor, Body().GetColor("_ChanelRed"));
        Assert.Equal(stored, Bikes.GetActiveVehicleProfile().colorRed);

        Tap("Customize/TabDecal");
        Assert.Equal(stored, Body().GetColor("_ChanelRed"));
    }

    Material Body()
    {
        return Model("BikePosition").transform.Find("meshMotobike").GetComponent<SkinnedMeshRenderer>().sharedMaterial;
    }

    [Fact]
    public void TiltingTheDeviceTurnsTheCameraAFractionAndItSettlesBack()
    {
        BootGarage("Bike01");
        Transform pivot = Obj("Garage/CameraPositions/Garage").transform;
        Quaternion rest = pivot.rotation;
        Run("set Input gyro.attitude 0,20,0", "wait 0.1");
        Assert.InRange(Angle(rest, pivot.rotation), 1.8f, 2.1f);
        Run("wait 10");
        Assert.True(Angle(rest, pivot.rotation) < 1.2f);

        // Leaving a spot gives it back its rest rotation.
        Tap("GarageButtons/Dealer");
        Assert.Equal(0f, Angle(rest, pivot.rotation), 2);

        // The backdrop follows a tenth of the tilt since a second after it started.
        Transform backdrop = Obj("Garage/Backdrop").transform;
        Run("set Input gyro.attitude 0,60,0", "wait 0.1");
        Assert.InRange(Angle(Quaternion.identity, backdrop.rotation), 5.8f, 6.2f);
    }
}
