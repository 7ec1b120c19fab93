using WelmeTix;

using UnityEngine;

/// <summary>
/// Класс для загрузки ar контроллера.
/// </summary>
public class ARControllerLoader : MonoBehaviour
{
    [SerializeField]
    private KudanController         m_kudanController          = null;

    [SerializeField]
    private ARKitController         m_arKitController          = null;

    [SerializeField]
    private GameObject              m_intermediateCamera       = null;

    [SerializeField]
    private GameObject[]            m_sceneObjects             = new GameObject[0];

    private GameObject              m_intermediateCameraInst   = null;
    private IARController           m_arControllerInst         = null;

    /// <summary>
    /// Выключает объекты, связанные со сценой
    /// </summary>
    protected void Awake()
    {
        // Game objects stay off until the camera is ready and permissions are handled;
        // EnableSceneObjects turns them back on.
        foreach (var obj in m_sceneObjects)
        {
            // Выключаем объекты, необходимые для игры
            obj.SetActive(false);
        }
    }

    protected void Start()
    {
        if (SingletonGameObject<PermissionChecker>.Instance.IsCameraPermission == false)
        {
            // Временно у пользователя не будет камеры, поэтому создаем временную камеру, чтобы не воткнуть игру
            m_intermediateCameraInst = Instantiate(m_intermediateCamera);
        }

        // Проверяем камеру, если все хорошо, запускаем дальнейшую проверку, если нет - создаем временную камеру и показываем окно
        Singleton<PermissionManager>.Instance.CheckCamera(OnCameraPermissionGained);
    }

    protected void Reset()
    {
        m_kudanController = null;
        m_arKitController = null;

        m_intermediateCamera = null;
        m_sceneObjects = new GameObject[0];
    }

    /// <summary>
    /// Включает объекты сцены
    /// </summary>
    private void EnableSceneObjects()
    {
        // Переключаем возможность нажатия на экран
        m_arControllerInst.CameraController.IsScreenClickEnabled = true;
        // The reference is cleared here because this loader is destroyed right after.
        m_arControllerInst = null;

        foreach (var obj in m_sceneObjects)
        {
            // Включаем объекты, необходимые для игры
            obj.SetActive(true);
        }

        // Уничтожаем текущий загрузчик
        Destroy(gameObject);
    }

    /// <summary>
    /// Камера разрешена
    /// </summary>
    private void OnCameraPermissionGained()
    {
        // Уничтожаем временную камеру
        Destroy(m_intermediateCameraInst);

        // ARKit is used only if the device supports it and the settings do not force Kudan;
        // otherwise Kudan is the fallback.
        var needArKit = ARKitController.IsARKitSupported;
        // Проверяем, может ли устройство работать с арфкит
        if (needArKit)
        {
            // ARKit доступен, проверка настроек
            needArKit = !SingletonManual<Profile>.Instance.ApplicationSettings.IsShouldUseKudan.Value;
        }

        if (needArKit)
        {
            // Создаем арфкит контроллер
            var arKitControllerInst = Instantiate(m_arKitController);
            // The controller is moved to first sibling so that it comes before the other root
            // objects in the hierarchy.
            arKitControllerInst.transform.SetAsFirstSibling();
            m_arControllerInst = arKitControllerInst;
        }
        else
        {
            // Создаем кудан контроллер
            var kudanControllerInst = Instantiate(m_kudanController);
            kudanControllerInst.transform.SetAsFirstSibling();
            m_arControllerInst = kudanControllerInst;
        }

        // Scene startup continues only after the controller reports that its fix is finished.
        m_arControllerInst.EventFixFinished += OnKudanFixFinished;
    }

    /// <summary>
    /// Проверка разрешения камеры
    /// </summary>
    /// <param name="gained">Разрешение есть?</param>
    private void OnCameraPermissionGained(bool gained)
    {
        // There are two overloads with the same name; this one is the permission callback, and the
        // one without parameters does the AR setup.
        if (gained == true)
        {
            // Все хорошо, разрешаем и запускаем дальше
            OnCameraPermissionGained();
        }
        else
        {
            // Камера запрещена, закрываем все и выводим сообщение
            SingletonManual<MessageBoardManager>.Instance.TryCloseMessage();
            // While the system can still ask again, only a recheck is offered. After a permanent
            // denial, the message offers the settings page with recheck as the second action.
            if (Singleton<PermissionManager>.Instance.IsCanReaskCameraPermission() == true)
            {
                // Пользователь еще не запрещал перманентно, даем возможность спросить
                SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.PermissionCameraDenied, OnRecheck, null, false);
            }
            else
            {
                SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.PermissionCameraDenied, OnOpenSettings, OnRecheck, true);
            }
        }
    }

    /// <summary>
    /// Проверка разрешения камеры после проверки чего-либо
    /// </summary>
    /// <param name="gained">Разрешение есть?</param>
    private void OnCameraPermissionReGained(bool gained)
    {
        // Unlike the first check, a dialog is already open here, so it is closed before the AR
        // setup starts.
        if (gained == true)
        {
            // Все хорошо, разрешаем и запускаем дальше
            SingletonManual<MessageBoardManager>.Instance.TryCloseMessage();
            OnCameraPermissionGained();
        }
        else
        {
            // Камера запрещена, закрываем все и выводим сообщение
            SingletonManual<MessageBoardManager>.Instance.TryCloseMessage();
            if (Singleton<PermissionManager>.Instance.IsCanReaskCameraPermission() == true)
            {
                // Пользователь еще не запрещал перманентно, даем возможность спросить
                SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.PermissionCameraDenied, OnRecheck, null, false);
            }
            else
            {
                SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.PermissionCameraDenied, OnOpenSettings, OnRecheck, true);
            }
        }
    }

    /// <summary>
    /// Переход в настройки
    /// </summary>
    private void OnOpenSettings()
    {
        SingletonGameObject<PermissionChecker>.Instance.GoToSettings();
    }

    /// <summary>
    /// Перепроверка настроек
    /// </summary>
    private void OnRecheck()
    {
        // Rechecking routes to the ReGained handler, so the user can retry as many times as they
        // like.
        Singleton<PermissionManager>.Instance.CheckCamera(OnCameraPermissionReGained);
    }

    /// <summary>
    /// Переключает на запуск проверки Kudan
    /// </summary>
    private void OnKudanFixFinished()
    {
        // Unsubscribing first means the handler runs only once, even if the event fires again.
        m_arControllerInst.EventFixFinished -= OnKudanFixFinished;
        // Screen taps are blocked during the permission dialogs and turned back on in
        // EnableSceneObjects.
        m_arControllerInst.CameraController.IsScreenClickEnabled = false;

        // Необходимо включить уведомления
        if (SingletonManual<MainManager>.Instance.AnimalInfo.AnimalLevel >= 1)
        {
            // Notification permission is asked for only from level 1 up. A denial is not fatal:
            // the scene still starts, just without the notification manager.
            Singleton<PermissionManager>.Instance.CheckNotification(OnNotificationPermissionGained);
        }
        else
        {
            EnableSceneObjects();
        }
    }

    /// <summary>
    /// Запрос разрешения уведомления пройден
    /// </summary>
    /// <param name="gained">Разрешение есть?</param>
    private void OnNotificationPermissionGained(bool gained)
    {
        if (gained)
        {
            // Если разрешено - инициализируем менеджер уведомлений
            SingletonManual<MainManager>.Instance.InitNotificationManager();
        }

        EnableSceneObjects();
    }
}
