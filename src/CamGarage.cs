/*
 * Runs the car-selection garage. It shows one car from allCars at a time, lets the player step
 * between cars with a shrink-and-grow swap, orbits the camera around the car and tints it from a
 * colour wheel. Each time the shown car changes, updateCarInfo fills the stat bars and texts and
 * checks whether the car is locked by time, by date, or by stars and purchase; an unlocked car is
 * written at once to Config and PlayerPrefs as the chosen car. Star spending and purchases come
 * back through retourPurchaseOK, which records the unlock under the car's ID. Update handles
 * input, the swap animation and the countdown, and LateUpdate then places the camera.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;



public class CamGarage : MonoBehaviour
{

    public List<GameObject> allCars;
    /// <summary>
    /// Zero-based index into allCars and allPoints, while Config.CAR is one-based; the two lists
    /// must line up index for index.
    /// </summary>
    public int currentCar;
    public GameObject gameobjectLock;
    public GameObject gameobjectLockTime;
    public GameObject gameobjectLockDate;
    public Iap myIap;
    public GUITexture guiColorPick;
    public GUITexture guiColorPickLock;
    public GameObject gameobjectLockColor;
    public Texture2D txtColorPick;
    public ProgressBar.ProgressBarBehaviour progressAcc;
    public ProgressBar.ProgressBarBehaviour progressSpeed;
    public ProgressBar.ProgressBarBehaviour progressHand;
    public Text carName;
    public Text txtBuyPrice;
    public Text txtStarU;
    public Text txtStars;
    public Text txtTimeUnlock;
    public List<Image> allPoints;
    public Sprite pointOn;
    public Sprite pointOff;
    /// <summary>
    /// Swap animation state: 0 idle, 1 after PreviousCar (shrinks the car at currentCar + 1), 2
    /// after NextCar (shrinks the car at currentCar - 1).
    /// </summary>
    private int carStep;
    private float carCountScale;
    float previousX, previousY;
    float demiTourOldY;
    float demiTourOldX;
    bool leftClick;
    float distance;
    Transform thisTransform;
    Vector3 normalCam;
    Quaternion currentRotation;
    Vector3 backwardUp;
    float sizeColorPick;
    float sizeColorPickBig;
    float sizeColorPickBigDIV2;
    float paddingColorPick;
    /// <summary>
    /// Seconds since a fixed epoch, kept in PlayerPrefs as a string because the value is a double.
    /// </summary>
    double TimeFirstLaunch;
    double TimeNow;
    double TimeLeft;
    bool CalculUnlockTime;
    float tmpCountSec;
    AudioSource audioClic;
    bool colorPickActive;
    float Speed = 10.0f;
    float DistanceDefault = 5.6f;
    int AngleDefault = 12;
    Vector2 pitchLimits = new Vector2(-10f, 15f);
    Vector3 Target = new Vector3(0f, 0.5f, 0f);
    Vector3 rotateView = new Vector3(0f, 45f, 0f);
    float TOUCH_SCALE_FACTOR = 0.1f;
    /// <summary>
    /// While true, LateUpdate keeps spinning the camera; a press clears it and a release sets it
    /// again.
    /// </summary>
    bool isRetourAngleNormal = true;
    /// <summary>
    /// Spin direction, +1 or -1, taken from the sign of the last horizontal drag so the idle spin
    /// carries on the same way.
    /// </summary>
    int lastSens = 1;


    void Awake()
    {
        audioClic = GameObject.Find("ClicButton").audio;
        // A stored 0 (or no key) means this is the first launch, so the current time is saved; the
        // 24-hour unlock in updateCarInfo counts from it. A non-numeric stored string makes
        // double.Parse throw.
        string timeD = PlayerPrefs.GetString("secfirstlaunch", "0");
        TimeFirstLaunch = double.Parse(timeD);
        if (TimeFirstLaunch == 0)
        {
            System.TimeSpan tm = System.DateTime.UtcNow - new System.DateTime(2010, 1, 1);
            TimeFirstLaunch = tm.TotalSeconds;
            PlayerPrefs.SetString("secfirstlaunch", TimeFirstLaunch.ToString());
            PlayerPrefs.Save();
        }

        rotateView.y = Random.Range(0, 360);
        thisTransform = transform;
        distance = DistanceDefault;
        // Unit vector behind the target and raised 12 degrees; LateUpdate rotates it and scales it
        // by distance to place the camera.
        backwardUp = new Vector3(0, Mathf.Sin(AngleDefault * Mathf.PI / 180f), -1);
        backwardUp.Normalize();
        normalCam = Target + (backwardUp * distance);
        // The picker is a square a tenth of the screen width in the top-right corner, grown 2.5
        // times while in use. For an 800 px wide screen: 80 px square, 200 px enlarged, 100 px
        // half-size, 16 px padding.
        sizeColorPick = Screen.width * 0.1f;
        sizeColorPickBig = sizeColorPick * 2.5f;
        sizeColorPickBigDIV2 = sizeColorPickBig / 2;
        paddingColorPick = sizeColorPick * 0.2f;
        guiColorPick.pixelInset = new Rect(Screen.width - sizeColorPick - paddingColorPick, Screen.height - sizeColorPick - paddingColorPick, sizeColorPick, sizeColorPick);
        float sizeColorPickLock = sizeColorPick * 0.5f;
        guiColorPickLock.pixelInset = new Rect(guiColorPick.pixelInset.x + (sizeColorPickLock / 2), guiColorPick.pixelInset.y + (sizeColorPickLock / 2), sizeColorPickLock, sizeColorPickLock);
        gameobjectLockColor.SetActive(false);
        gameobjectLockTime.SetActive(false);
        gameobjectLockDate.SetActive(false);
        // Restores each car's tint from its per-ID keys, falling back to the car's defaultColor,
        // so every car shows its saved colour before it is selected.
        for (int i = 0; i < allCars.Count; i++)
        {
            CarInfo ci = allCars[i].GetComponent<CarInfo>();
            float r = PlayerPrefs.GetFloat("color-" + ci.ID + "-r", ci.defaultColor.r);
            float g = PlayerPrefs.GetFloat("color-" + ci.ID + "-g", ci.defaultColor.g);
            float b = PlayerPrefs.GetFloat("color-" + ci.ID + "-b", ci.defaultColor.b);
            ci.MainTexture.color = new Color(r, g, b);
        }
        IAS_Manager.Instance.ResetMainBanners(-1);
    }

    void Start()
    {
        if (!Config.muteAll)
        {
            AudioListener.pause = false;
        }
        txtStars.text = Config.STARS.ToString();
        // Only the saved car is activated and its dot lit; the others stay hidden until
        // PreviousCar or NextCar brings them in.
        currentCar = Config.CAR - 1;
        for (int i = 0; i < allCars.Count; i++)
        {
            if (currentCar == i)
            {
                allCars[i].SetActive(true);
                allPoints[i].sprite = pointOn;
            }
            else
            {
                allCars[i].SetActive(false);
                allPoints[i].sprite = pointOff;
            }
        }
        updateCarInfo();
        int launched = PlayerPrefs.GetInt("launchGarage", 0);
        // The toast shows while the stored count is 0 to 3, so on the first four garage visits.
        if (launched <= 3)
        {
            Config.myToast.showToast("Any purchase will remove ads");
            PlayerPrefs.SetInt("launchGarage", launched + 1);
            PlayerPrefs.Save();
        }
    }

    void OnEnable()
    {
        audio.time = Config.AudioTime;
        if (!audio.isPlaying && !Config.muteMusic)
        {
            audio.Play();
        }
    }

    void OnApplicationPause(bool isPause)
    {
        // On resume, a muted game pauses the listener again, since Start only unpauses it when not
        // muted.
        if (!isPause && Config.muteAll)
        {
            AudioListener.pause = true;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            clickBack();
        }

        // The branches run in priority order: a press on the picker, release of the picker,
        // dragging inside the picker, and only then a camera drag. So touching the picker never
        // rotates the view, and a press on a selected UI element is ignored.
        if (Input.GetMouseButtonDown(0) && guiColorPick.gameObject.activeSelf && guiColorPick.pixelInset.Contains(Input.mousePosition))
        {
            // A stored 0 means the colour option is not bought, so the lock overlay opens instead
            // of the enlarged picker; no key counts as bought.
            if (PlayerPrefs.GetInt("iap-color", 1) == 0)
            {
                gameobjectLockColor.SetActive(true);
            }
            else
            {
                colorPickActive = true;
                guiColorPick.pixelInset = new Rect(Screen.width - sizeColorPickBig - paddingColorPick, Screen.height - sizeColorPickBig - paddingColorPick, sizeColorPickBig, sizeColorPickBig);
            }
        }
        else if (colorPickActive && Input.GetMouseButtonUp(0))
        {
            colorPickActive = false;
            guiColorPick.pixelInset = new Rect(Screen.width - sizeColorPick - paddingColorPick, Screen.height - sizeColorPick - paddingColorPick, sizeColorPick, sizeColorPick);
        }
        else if (colorPickActive)
        {
            // Maps the pointer to a texture pixel. Its offset from the picker centre is pulled
            // inside a circle of 98% of the radius, scaled to -1..1, shifted to 0..1, then
            // multiplied by 280. With a 100 px radius, a pointer 50 px right of centre gives x
            // 0.5, then 0.75, then pixel 210; the centre gives pixel (140, 140).
            Vector2 posPixelInst = new Vector2(Input.mousePosition.x - guiColorPick.pixelInset.x - sizeColorPickBigDIV2, Input.mousePosition.y - guiColorPick.pixelInset.y - sizeColorPickBigDIV2);
            if (posPixelInst.sqrMagnitude > (sizeColorPickBigDIV2 * sizeColorPickBigDIV2))
            {
                posPixelInst = posPixelInst.normalized * sizeColorPickBigDIV2 * 0.98f;
            }
            posPixelInst.x = (posPixelInst.x / sizeColorPickBigDIV2);
            posPixelInst.y = (posPixelInst.y / sizeColorPickBigDIV2);
            posPixelInst.x = (posPixelInst.x + 1) / 2;
            posPixelInst.y = (posPixelInst.y + 1) / 2;
            SetColor(txtColorPick.GetPixel(Mathf.RoundToInt(posPixelInst.x * 280), Mathf.RoundToInt(posPixelInst.y * 280)));
        }
        else if (Input.GetMouseButtonDown(0) && !UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject)
        {
            demiTourOldX = Input.mousePosition.x;
            demiTourOldY = Input.mousePosition.y;
            previousX = demiTourOldX;
            previousY = demiTourOldY;
            leftClick = true;
            isRetourAngleNormal = false;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            leftClick = false;
            isRetourAngleNormal = true;
        }

        if (leftClick)
        {
            float deltaX = Input.mousePosition.x - previousX;
            float deltaY = Input.mousePosition.y - previousY;
            if (previousY != 0)
            {
                // Vertical drag sets pitch at half the yaw rate: 100 px right adds 10 degrees of
                // yaw, and 100 px up lowers pitch by 5 degrees.
                RotateView(-deltaY * TOUCH_SCALE_FACTOR * 0.5f, deltaX * TOUCH_SCALE_FACTOR);
            }
            previousX = Input.mousePosition.x;
            previousY = Input.mousePosition.y;
        }

        // carCountScale climbs 10 per second. The new car's scale is clamp(c - 0.5) and the old
        // one's is clamp(1 - c), so the old car is gone at c = 1 while the new car is half grown.
        // After c passes 1.5, about 0.15 s, the new car is set to full size and the old one is
        // deactivated.
        if (carStep == 1)
        {
            carCountScale += Time.deltaTime * Speed;
            if (carCountScale > 1.5f)
            {
                carStep = 0;
                allCars[currentCar].transform.localScale = Vector3.one;
                allCars[currentCar + 1].SetActive(false);
            }
            else
            {
                allCars[currentCar].transform.localScale = new Vector3(Mathf.Clamp01(carCountScale - 0.5f), Mathf.Clamp01(carCountScale - 0.5f), Mathf.Clamp01(carCountScale - 0.5f));
                allCars[currentCar + 1].transform.localScale = new Vector3(Mathf.Clamp01(1 - carCountScale), Mathf.Clamp01(1 - carCountScale), Mathf.Clamp01(1 - carCountScale));
            }
        }
        else if (carStep == 2)
        {
            carCountScale += Time.deltaTime * Speed;
            if (carCountScale > 1.5f)
            {
                carStep = 0;
                allCars[currentCar].transform.localScale = Vector3.one;
                allCars[currentCar - 1].SetActive(false);
            }
            else
            {
                allCars[currentCar].transform.localScale = new Vector3(Mathf.Clamp01(carCountScale - 0.5f), Mathf.Clamp01(carCountScale - 0.5f), Mathf.Clamp01(carCountScale - 0.5f));
                allCars[currentCar - 1].transform.localScale = new Vector3(Mathf.Clamp01(1 - carCountScale), Mathf.Clamp01(1 - carCountScale), Mathf.Clamp01(1 - carCountScale));
            }
        }

        if (CalculUnlockTime)
        {
            // The countdown drops one second for each full second of frame time, starting from the
            // value set in updateCarInfo; Hours is enough because TimeLeft stays under a day.
            tmpCountSec += Time.deltaTime;
            if (tmpCountSec >= 1f)
            {
                tmpCountSec -= 1f;
                TimeLeft -= 1;
            }
            System.TimeSpan remainingTime = System.TimeSpan.FromSeconds(TimeLeft);
            txtTimeUnlock.text = string.Format("{0:D2}h {1:D2}m {2:D2}s", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        }
    }
    /// <summary>
    /// Ignored while a swap animation runs, so currentCar and the car being hidden stay one apart.
    /// At index 0 the index is put back and nothing changes, though the click still plays its
    /// sound.
    /// </summary>
    public void PreviousCar()
    {
        audioClic.Play();
        if (carStep != 0) { return; }
        currentCar -= 1;
        if (currentCar < 0)
        {
            currentCar = 0;
        }
        else
        {
            carStep = 1;
            carCountScale = 0;
            allCars[currentCar].SetActive(true);
            allCars[currentCar].transform.localScale = Vector3.zero;
            allPoints[currentCar].sprite = pointOn;
            allPoints[currentCar + 1].sprite = pointOff;
            updateCarInfo();
        }
    }

    /// <summary>
    /// Mirror of PreviousCar; at the last car the index is clamped back and no swap starts.
    /// </summary>
    public void NextCar()
    {
        audioClic.Play();
        if (carStep != 0) { return; }
        currentCar += 1;
        if (currentCar >= allCars.Count)
        {
            currentCar = allCars.Count - 1;
        }
        else
        {
            carStep = 2;
            carCountScale = 0;
            allCars[currentCar].SetActive(true);
            allCars[currentCar].transform.localScale = Vector3.zero;
            allPoints[currentCar].sprite = pointOn;
            allPoints[currentCar - 1].sprite = pointOff;
            updateCarInfo();
        }
    }

    void updateCarInfo()
    {
        // Cancelling pending Invokes stops a lock overlay scheduled for the previously shown car
        // from appearing on this one.
        CancelInvoke();
        CalculUnlockTime = false;
        gameobjectLock.SetActive(false);
        gameobjectLockTime.SetActive(false);
        gameobjectLockDate.SetActive(false);
        CarInfo ci = allCars[currentCar].GetComponent<CarInfo>();
        if (ci.canColor)
        {
            guiColorPick.gameObject.SetActive(true);
        }
        else
        {
            guiColorPick.gameObject.SetActive(false);
        }
        progressAcc.Value = ci.Acc100;
        progressSpeed.Value = ci.Speed100;
        progressHand.Value = ci.Hand100;
        carName.text = ci.Name;
        txtBuyPrice.text = "buy";
        txtStarU.text = "or " + ci.StarToUnlock.ToString();
        int iap = PlayerPrefs.GetInt("iap-" + ci.ID, 0);
        // Lock checks in priority order: timed, date, free or purchased, otherwise locked behind
        // stars or purchase. Only the free or purchased case, and a timed car whose day has
        // passed, become the saved car.
        if (ci.TimeToUnlock)
        {
            System.TimeSpan tm = System.DateTime.UtcNow - new System.DateTime(2010, 1, 1);
            TimeNow = tm.TotalSeconds;
            TimeLeft = TimeNow - TimeFirstLaunch;
            // Unlocks 86400 seconds (one day) after first launch. If an hour has passed, TimeLeft
            // becomes 86400 - 3600 = 82800 and reads "23h 00m 00s".
            if (TimeLeft > (24 * 60 * 60))
            {
                Config.CAR = currentCar + 1;
                Config.COLORCAR = ci.MainTexture.color;
                PlayerPrefs.SetInt("car", Config.CAR);
                PlayerPrefs.SetFloat("color-r", Config.COLORCAR.r);
                PlayerPrefs.SetFloat("color-g", Config.COLORCAR.g);
                PlayerPrefs.SetFloat("color-b", Config.COLORCAR.b);
                PlayerPrefs.Save();
            }
            else
            {
                TimeLeft = (24 * 60 * 60) - TimeLeft;
                CalculUnlockTime = true;
                tmpCountSec = 0f;
                // Lock overlays appear 0.18 s later rather than at once, giving the swap animation
                // time to run first.
                Invoke("delayLockTimeTrue", 0.18f);
            }
        }
        else if (ci.DateToUnlock)
        {
            Invoke("delayLockDateTrue", 0.18f);
        }
        else if (ci.StarToUnlock == 0 || iap == 1)
        {
            Config.CAR = currentCar + 1;
            Config.COLORCAR = ci.MainTexture.color;
            PlayerPrefs.SetInt("car", Config.CAR);
            PlayerPrefs.SetFloat("color-r", Config.COLORCAR.r);
            PlayerPrefs.SetFloat("color-g", Config.COLORCAR.g);
            PlayerPrefs.SetFloat("color-b", Config.COLORCAR.b);
            PlayerPrefs.Save();
        }
        else
        {
            Invoke("delayLockTrue", 0.18f);
        }
        // Reuses iap for the colour option's key, where a stored 0 shows the small lock over the
        // picker.
        iap = PlayerPrefs.GetInt("iap-color", 1);
        if (iap == 0)
        {
            guiColorPickLock.gameObject.SetActive(true);
        }
        else
        {
            guiColorPickLock.gameObject.SetActive(false);
        }
        gameobjectLockColor.SetActive(false);
    }

    void delayLockTrue()
    {
        gameobjectLock.SetActive(true);
    }

    void delayLockTimeTrue()
    {
        gameobjectLockTime.SetActive(true);
    }

    void delayLockDateTrue()
    {
        gameobjectLockDate.SetActive(true);
    }

    void LateUpdate()
    {
        if (isRetourAngleNormal)
        {
            // Idle orbit at 10 degrees per second in the last drag direction.
            rotateView.y += Time.deltaTime * 10 * lastSens;
        }
        currentRotation = Quaternion.Euler(rotateView.x, rotateView.y, rotateView.z);
        // Rotates the raised backward vector by yaw and pitch, then sets the camera that far from
        // Target and aims it at Target.
        normalCam = Target + (currentRotation * backwardUp * distance);
        thisTransform.position = normalCam;
        thisTransform.LookAt(Target);
    }

    void RotateView(float x, float y)
    {
        if (y > 0)
        {
            lastSens = 1;
        }
        else if (y < 0)
        {
            lastSens = -1;
        }
        rotateView += new Vector3(x, y, 0);
        // Pitch is held between -10 and 15 degrees; yaw is left unbounded.
        rotateView.x = Mathf.Clamp(rotateView.x, pitchLimits.x, pitchLimits.y);
    }

    public void clickBack()
    {
        // Keeps the music position in Config.AudioTime, which OnEnable here reads back to resume
        // from that point.
        if (audio.isPlaying)
        {
            Config.AudioTime = audio.time;
        }
        audio.Stop();
        Application.LoadLevel("Menu");
    }

    public void clickPlay()
    {
        if (audio.isPlaying)
        {
            Config.AudioTime = audio.time;
        }
        audio.Stop();
        Application.LoadLevel("FreeFlight");
    }

    public void clickBuyCar()
    {
        audioClic.Play();
        CarInfo ci = allCars[currentCar].GetComponent<CarInfo>();
        // With Config.DEBUG set, the unlock is granted at once without a store purchase.
        if (Config.DEBUG)
        {
            retourPurchaseOK(ci.ID);
        }
        else
        {
            myIap.Launch(ci.ID);
        }
    }

    public void clickStarCar()
    {
        audioClic.Play();
        CarInfo ci = allCars[currentCar].GetComponent<CarInfo>();
        // The stars are taken, the unlock is recorded through retourPurchaseOK, and the new total
        // is saved.
        if (Config.STARS >= ci.StarToUnlock)
        {
            Config.STARS -= ci.StarToUnlock;
            txtStars.text = Config.STARS.ToString();
            retourPurchaseOK(ci.ID);
            PlayerPrefs.SetInt("stars", Config.STARS);
            PlayerPrefs.Save();
        }
        else
        {
            Config.myToast.showToast("Not enough Stars");
        }
    }

    public void clickUpdateGame()
    {
        audioClic.Play();
        Application.OpenURL("market://details?id=" + Config.BundleID);
    }

    public void retourPurchaseOK(string sku)
    {
        GoogleAnalytics.Instance.LogEvent("IAP", "IAP sku : " + sku, "", 0);
        // The sku "color" unlocks the colour picker. Any other sku unlocks the car being shown at
        // the time; the car is chosen by currentCar, not by the sku, and the sku is stored as that
        // car's "iap-" key.
        if (sku == "color")
        {
            gameobjectLockColor.SetActive(false);
            guiColorPickLock.gameObject.SetActive(false);
            PlayerPrefs.SetInt("iap-color", 1);
            PlayerPrefs.Save();
        }
        else
        {
            Config.CAR = currentCar + 1;
            CarInfo ci = allCars[currentCar].GetComponent<CarInfo>();
            Config.COLORCAR = ci.MainTexture.color;
            PlayerPrefs.SetInt("car", Config.CAR);
            PlayerPrefs.SetFloat("color-r", Config.COLORCAR.r);
            PlayerPrefs.SetFloat("color-g", Config.COLORCAR.g);
            PlayerPrefs.SetFloat("color-b", Config.COLORCAR.b);
            PlayerPrefs.Save();
            gameobjectLock.SetActive(false);
            PlayerPrefs.SetInt("iap-" + sku, 1);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Saves the colour both under the car's own ID keys, read back in Awake, and under the global
    /// keys used for the chosen car.
    /// </summary>
    public void SetColor(Color color)
    {
        CarInfo ci = allCars[currentCar].GetComponent<CarInfo>();
        ci.MainTexture.color = color;
        PlayerPrefs.SetFloat("color-" + ci.ID + "-r", color.r);
        PlayerPrefs.SetFloat("color-" + ci.ID + "-g", color.g);
        PlayerPrefs.SetFloat("color-" + ci.ID + "-b", color.b);
        Config.COLORCAR = color;
        PlayerPrefs.SetFloat("color-r", color.r);
        PlayerPrefs.SetFloat("color-g", color.g);
        PlayerPrefs.SetFloat("color-b", color.b);
        PlayerPrefs.Save();
    }

}
