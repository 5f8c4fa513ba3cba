/*
 * Drives one entry of a character carousel. Each entry holds a BodyPart model under contentPos and
 * eases that model's scale toward a target every frame. When focused, it shows the part's name,
 * its power and either an equip button or a buy button. New entries are cloned from a template
 * entry with MakeCopy. Focus and UnFocus change the scale target and move the model 10 units off
 * its starting depth. OnClick selects a part the player can take, or else starts a purchase whose
 * callback calls Unlock, which saves ownership and refreshes the display.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarouselEntry : MonoBehaviour
{
  public Transform contentPos;
  public BodyPart part;
  public Text text;
  public GameObject priceButton;
  public GameObject networkProbText;
  public GameObject lockImage;
  public Text name;
  public Text power;
  [SerializeField] private GameObject iapText;

  /// <summary>
  /// Captured in Awake so that UnFocus and SetRot can return the model to its starting pose.
  /// </summary>
  private Quaternion originalRot;
  private Vector3 originalScale;
  private Vector3 contentScaleTarget;

  private float originalDepth;

  void Awake()
  {
    originalScale = contentPos.localScale;
    contentScaleTarget = originalScale;

    originalDepth = contentPos.position.z;

    originalRot = contentPos.rotation;
  }

  void Update()
  {
    if (contentPos.localScale != contentScaleTarget)
    {
      // Moves at most 20 units of vector distance per second; going from (1,1,1) to (2,2,2), a
      // distance of about 1.73, takes roughly 0.09 s.
      contentPos.localScale = Vector3.MoveTowards(contentPos.localScale, contentScaleTarget, Time.deltaTime * 20.0f);
    }
  }

  public CarouselEntry MakeCopy(BodyPart bp)
  {
    // The clone starts from this entry's current state, and the given part is then placed at and
    // parented under the clone's contentPos.
    CarouselEntry newCopy = ((GameObject)Instantiate(gameObject)).GetComponent<CarouselEntry>();

    newCopy.part = bp;

    newCopy.part.transform.position = newCopy.contentPos.position;
    newCopy.part.transform.parent = newCopy.contentPos;

    newCopy.transform.SetParent(transform.parent, true);
    newCopy.transform.localPosition = transform.localPosition;

    if (newCopy.part as Body != null)
    {
      newCopy.part.transform.Rotate(newCopy.part.transform.up, 180);
    }

    newCopy.part.StopAnimations();

    // These fields are set to this entry's own widgets, so every copy writes to the same text,
    // button, name and power objects.
    newCopy.text = text;
    newCopy.priceButton = priceButton;

    newCopy.name = name;
    newCopy.power = power;

    newCopy.gameObject.SetActive(true);

    return newCopy;
  }

  public void Focus(bool playSound = true)
  {
    // The focused size is double the Awake-time scale, and Update does the easing.
    contentScaleTarget = originalScale * 2;

    contentPos.position = new Vector3(contentPos.position.x, contentPos.position.y, originalDepth - 10);

    name.text = part.characterName;
    power.text = "Power: " + part.characterPower;

    if (part.IsUnlocked())
    {
      priceButton.SetActive(true);
      networkProbText.SetActive(false);

      text.text = "EQUIP";
      lockImage.SetActive(false);

      if (iapText != null)
      {
        iapText.SetActive(false);
      }
    }
    else
    {
      lockImage.SetActive(true);

      // When the store is ready, a locked part shows its store price, and the iap text appears
      // only while the hasMadePurchase pref is missing or not 1.
      if (IAPManager.Instance().IsInited())
      {
        text.text = IAPManager.Instance().GetProductPrice(part.Id());
        priceButton.SetActive(true);
        networkProbText.SetActive(false);
        if (iapText != null)
        {
          if (!PlayerPrefs.HasKey("hasMadePurchase") || PlayerPrefs.GetInt("hasMadePurchase") != 1)
          {
            iapText.SetActive(true);
          }
        }
      }
      else
      {
        // Without a ready store there is no price to show, so the button is hidden and the network
        // message is shown instead.
        priceButton.SetActive(false);
        text.text = string.Empty;
        networkProbText.SetActive(true);
        if (iapText != null)
        {
          iapText.SetActive(false);
        }
      }
    }

    if (playSound)
    {
      SoundManager.PlaySound2D(GameSound.Menu_Ratchet);
    }
  }

  public void UnFocus()
  {
    contentScaleTarget = originalScale;

    contentPos.position = new Vector3(contentPos.position.x, contentPos.position.y, originalDepth);
  }

  public void OnClick()
  {
    // A false result from Select routes the click to a purchase instead.
    bool success = part.Select();

    if (success)
    {
      MenuChar.Instance().SetupMenuCharacter();

      Unlock();
    }
    else
    {
      //callback function will call our Unlock function
      IAPManager.callbackObj = this;

      IAPManager.Instance().PurchaseProduct(part.Id());
    }
  }

  public void Dim()
  {
    if (part != null)
    {
      MeshRenderer[] mrs = part.GetComponentsInChildren<MeshRenderer>();
      foreach (MeshRenderer m in mrs)
      {
        // Reading material gives each renderer its own instance, so the grey tint stays off shared
        // materials.
        m.material.color = new Color(0.4f, 0.4f, 0.4f);
      }
    }
  }

  public void UnDim()
  {
    if (part != null)
    {
      MeshRenderer[] mrs = part.GetComponentsInChildren<MeshRenderer>();
      foreach (MeshRenderer m in mrs)
      {
        m.material.color = Color.white;
      }
    }
  }

  public void Unlock()
  {
    part.Unlock();
    part.Select();

    MenuChar.Instance().SetupMenuCharacter();

    priceButton.SetActive(true);
    networkProbText.SetActive(false);

    text.text = "EQUIP";

    // Ownership is stored under the part's Id, one key per part.
    PlayerPrefs.SetInt(part.Id(), 1);

    UnDim();

    // Focus refreshes the labels and lock state without the sound.
    Focus(false);
  }

  public void SetRot(float angle)
  {
    // The yaw is applied on top of the Awake-time rotation, so SetRot(0) restores it.
    contentPos.rotation = Quaternion.Euler(0, angle, 0) * originalRot;
  }
}
