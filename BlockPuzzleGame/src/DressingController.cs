/// <summary>
/// Builds resource paths for an animal's clothes or skin, loads the matching prefab through
/// ResourceManager.LoadAgePrefab for the given age, and applies it. Clothes are applied by the
/// loaded SkinedMeshToolInterface, which rebuilds the animal's meshes. A skin is applied by putting
/// the loaded texture on the body mesh's material. Each loading method then calls
/// Resources.UnloadUnusedAssets. The Current variants read age, sex, dress and skin from
/// MainManager.AnimalInfo, so they follow whatever state that object holds when called.
/// </summary>
public class DressingController
{
    /// <summary>
    /// Shared prefix for both the clothes and the skins path, so both trees sit under one folder.
    /// </summary>
    private const string AnimalDirectory = "Animal/";

    private const string ClothesPath = AnimalDirectory + "Clothes/";

    private const string SkinsPath = AnimalDirectory + "Skins/";

    public DressingController()
    {
    }

    #region f: GetPathToDress & GetPathToSkin

    /// <summary>
    /// Получить путь к компонентам одежды
    /// </summary>
    /// <param name="animalAge">Фенотип животного</param>
    /// <param name="animalSex">Пол животного</param>
    /// <param name="animalDressType">Тип надевки на животное</param>
    /// <returns>Путь</returns>
    public static string GetPathToDress(AnimalAge animalAge, AnimalSex animalSex, AnimalDressType animalDressType)
    {
        // Enum names become folder names, e.g. Adult, Male and dress type X give
        // "Animal/Clothes/Adult/Male/X".
        return $"{ClothesPath}{animalAge.ToString()}/{animalSex.ToString()}/{animalDressType.ToString()}";
    }

    /// <summary>
    /// Получить путь к скину
    /// </summary>
    /// <param name="animalAge">Фенотип животного</param>
    /// <param name="animalSkinType">Тип скина на животное</param>
    /// <returns>Путь</returns>
    public static string GetPathToSkin(AnimalAge animalAge, AnimalSkinType animalSkinType)
    {
        // Skins depend only on age and skin type, e.g. Adult with skin Y gives
        // "Animal/Skins/Adult/Y".
        return $"{SkinsPath}{animalAge.ToString()}/{animalSkinType.ToString()}";
    }

    #endregion

    #region f: ChangeDress & ChangeSkin

    /// <summary>
    /// Сменить одежду на животном
    /// </summary>
    /// <param name="animalAge">Фенотип</param>
    /// <param name="animalSex">Пол</param>
    /// <param name="animalDressType">Надевка</param>
    /// <param name="animal">Животное</param>
    public static void ChangeDress(AnimalAge animalAge, AnimalSex animalSex, AnimalDressType animalDressType, AnimalIdentifier animal)
    {
        var path = GetPathToDress(animalAge, animalSex, animalDressType);
        // The age is passed along with the path, so the loader gets both the age and the full path
        // built from it.
        var skinnedMeshToolInterface = WelmeTix.SingletonManual<ResourceManager>.Instance.LoadAgePrefab<SkinedMeshToolInterface>(animalAge, path);
        // Destroys the animal's current dress objects and rebuilds its meshes from the loaded
        // prefab.
        skinnedMeshToolInterface.ChangeDress(animal);

        // Runs after the swap, once the old meshes are destroyed; Unity performs this unload as an
        // AsyncOperation, which is not awaited here.
        UnityEngine.Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Сменить скин на животном
    /// </summary>
    /// <param name="animalAge">Фенотип</param>
    /// <param name="animalSkinType">Тип скина</param>
    /// <param name="animal">Животное</param>
    public static void ChangeSkin(AnimalAge animalAge, AnimalSkinType animalSkinType, AnimalIdentifier animal)
    {
        string path = GetPathToSkin(animalAge, animalSkinType);
        var skinTextureInterface = WelmeTix.SingletonManual<ResourceManager>.Instance.LoadAgePrefab<SkinTextureInterface>(animalAge, path);
        // Only the body mesh receives the texture; Renderer.material gives this renderer its own
        // material instance rather than changing the shared one.
        animal.BodyMesh.GetComponent<UnityEngine.SkinnedMeshRenderer>().material.SetTexture("_MainTex", skinTextureInterface.SkinTexture);

        UnityEngine.Resources.UnloadUnusedAssets();
    }

    #endregion

    #region f: DressUpCurrent & SkinUpCurrent

    /// <summary>
    /// Сменить одежду на игроке в игровом процессе
    /// </summary>
    public static void DressUpCurrent()
    {
        var animalAge = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge;
        var animalSex = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalSex;
        var animalDressType = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalDressType;
        // Applies the player's current dress to the player's own animal object.
        ChangeDress(animalAge, animalSex, animalDressType, WelmeTix.SingletonManual<MainManager>.Instance.PlayerAnimal.Animal);
    }

    /// <summary>
    /// Same data source as above, but the look is applied to the animal passed in instead of the
    /// player's animal.
    /// </summary>
    public static void DressUpCurrent(AnimalIdentifier animal)
    {
        var animalAge = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge;
        var animalSex = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalSex;
        var animalDressType = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalDressType;
        ChangeDress(animalAge, animalSex, animalDressType, animal);
    }

    /// <summary>
    /// Сменить кожу под шерстью на игроке в игровом процессе
    /// </summary>
    public static void SkinUpCurrent()
    {
        var animalAge = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge;
        var animalSkinType = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalSkinType;
        ChangeSkin(animalAge, animalSkinType, WelmeTix.SingletonManual<MainManager>.Instance.PlayerAnimal.Animal);
    }

    /// <summary>
    /// Applies the player's current skin to the animal passed in rather than to the player's
    /// animal.
    /// </summary>
    public static void SkinUpCurrent(AnimalIdentifier animal)
    {
        var animalAge = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge;
        var animalSkinType = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalSkinType;
        ChangeSkin(animalAge, animalSkinType, animal);
    }

    /// <summary>
    /// Получить текущий скин
    /// </summary>
    public static UnityEngine.Texture2D GetCurrentSkin()
    {
        var animalAge = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge;
        var animalSkinType = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalSkinType;
        var path = GetPathToSkin(animalAge, animalSkinType);
        // Loads the same prefab ChangeSkin would use, but only reads its texture without applying
        // it.
        var skinTextureInterface = WelmeTix.SingletonManual<ResourceManager>.Instance.LoadAgePrefab<SkinTextureInterface>(animalAge, path);

        UnityEngine.Resources.UnloadUnusedAssets();

        return skinTextureInterface.SkinTexture;
    }

    #endregion
}
