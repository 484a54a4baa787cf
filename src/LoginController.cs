/*
 * Runs a login popup that sends an encrypted account request to a server. On a verified success
 * reply it unlocks episode two and loads that episode's title scene. The open and close handlers
 * swap which clickable objects are active. The login handler reads the scene's text fields, draws
 * a random nonce and starts the LoginUser coroutine. That coroutine polls the request until it
 * finishes or times out. Every failure path ends in OnFailedLogin, which restores the button so
 * the player can retry.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

public class LoginController : MonoBehaviour {
  [SerializeField] private string serverURL;
  [SerializeField] private ClickableObject emailTitle;
  [SerializeField] private TextField emailTextField;
  [SerializeField] private ClickableObject passTitle;
  [SerializeField] private TextField passTextField;
  [SerializeField] private TextMesh successTextMesh;
  [SerializeField] private TextMesh failTextMesh;
  [SerializeField] private ClickableObject tintBackground;
  [SerializeField] private ClickableGenericButton openPopupButton;
  [SerializeField] private ClickableGenericButton loginButton;
  [SerializeField] private ClickableGenericButton closePopupButton;
  [SerializeField] private ClickableObject[] objectsToDeactivateOnOpenPopup;
  [SerializeField] private float timeout = 5.0f;
  [SerializeField] private Transform loginSpinner;

  /// <summary>
  /// The third field of a decoded reply is cast to this enum. Any value other than these two goes
  /// to the failure branch.
  /// </summary>
  private enum WWWResponseCodes {
    SUCCESS = 42,
    FAIL = 2
  }

  /// <summary>
  /// Any missing required reference disables the whole object. The buttons checked here are the
  /// ones OnEnable and OnDisable subscribe to.
  /// </summary>
  private void Awake() {
    if (!emailTextField || !passTextField) {
      if (Game.DEBUG_BUILD) {
        Debug.LogError("(" + GetType() + ") - Error: Not all TextFields have been assigned!", this);
      }
      gameObject.SetActive(false);
      return;
    }
    if (!loginSpinner) {
      if (Game.DEBUG_BUILD) {
        Debug.LogError("(" + GetType() + ") - Error: Missing the login spinner!", this);
      }
      gameObject.SetActive(false);
      return;
    }
    
    if (!successTextMesh || !failTextMesh) {
      if (Game.DEBUG_BUILD) {
        Debug.LogError("(" + GetType() + ") - Error: Not all text meshes have been assigned!", this);
      }
      gameObject.SetActive(false);
      return;
    }
    // Both result messages stay hidden until a login attempt finishes.
    failTextMesh.GetComponent<Renderer>().enabled = false;
    successTextMesh.GetComponent<Renderer>().enabled = false;

    if (!loginButton || !openPopupButton || !closePopupButton) {
      if (Game.DEBUG_BUILD) {
        Debug.LogError("Error: Not all Buttons have been assigned (" + GetType() + ")", this);
      }
      gameObject.SetActive(false);
      return;
    }
  }

  /// <summary>
  /// Handlers are added here and removed in OnDisable, so toggling the object never leaves a double
  /// subscription.
  /// </summary>
  private void OnEnable() {
    loginButton.onClickedCallback += OnLoginClicked;
    openPopupButton.onClickedCallback += OnOpenPopupClicked;
    closePopupButton.onClickedCallback += OnClosePopupClicked;
  }

  private void OnDisable() {
    loginButton.onClickedCallback -= OnLoginClicked;
    openPopupButton.onClickedCallback -= OnOpenPopupClicked;
    closePopupButton.onClickedCallback -= OnClosePopupClicked;
  }

  /// <summary>
  /// Brings up the popup elements and takes every object in objectsToDeactivateOnOpenPopup out of
  /// play. OnClosePopupClicked reverses both steps.
  /// </summary>
  private void OnOpenPopupClicked() {
    loginButton.Activate(false);
    closePopupButton.Activate(false);
    emailTitle.Activate(false);
    emailTextField.Activate(false);
    passTitle.Activate(false);
    passTextField.Activate(false);
    tintBackground.Activate(false);

    foreach (ClickableObject obj in objectsToDeactivateOnOpenPopup) {
      obj.Deactivate(false);
    }
  }

  private void OnClosePopupClicked() {
    // Closing also hides any leftover result, so the next open starts clear.
    failTextMesh.GetComponent<Renderer>().enabled = false;
    successTextMesh.GetComponent<Renderer>().enabled = false;

    loginButton.Deactivate(false);
    closePopupButton.Deactivate(false);
    emailTitle.Deactivate(false);
    emailTextField.Deactivate(false);
    passTitle.Deactivate(false);
    passTextField.Deactivate(false);
    tintBackground.Deactivate(false);

    foreach (ClickableObject obj in objectsToDeactivateOnOpenPopup) {
      obj.Activate(false);
    }
  }

  private void OnLoginClicked() {
    string em = string.Empty;
    string ps = string.Empty;

    // Reads values by object name from every TextField in the scene, not from the serialized
    // fields. The email is lowercased so it can be compared with the reply. Any other TextField
    // name cancels the attempt without feedback.
    TextField[] popupTexts = (TextField[]) FindObjectsOfType(typeof(TextField));
    foreach (TextField popupText in popupTexts) {
      switch (popupText.name) {
        case "email_textfield":
          em = popupText.Text.ToLower();
          break;
        case "password_textfield":
          ps = popupText.Text;
          break;
        default:
          if (Game.DEBUG_BUILD) {
            Debug.LogError("(" + GetType() + ") - Error: Unknown Textfield in scene: \"" +
                           popupText.name + "\"!", this);
          }
          return;
      }
    }

    byte[] rnBytes = new byte[4];
    new RNGCryptoServiceProvider().GetBytes(rnBytes);
    // Masking with int.MaxValue clears the sign bit, so the nonce is never negative. For example,
    // bytes that read as -5 become 2147483643. The server must echo this number back.
    int rn = System.BitConverter.ToInt32(rnBytes, 0) & int.MaxValue;

    // Editor runs send a fixed test account instead of what was typed.
    if (Application.platform == RuntimePlatform.WindowsEditor ||
        Application.platform == RuntimePlatform.OSXEditor) {
      StartCoroutine(LoginUser("tester@studio.example", rn, "TEST_PASSWORD_PLACEHOLDER"));
    }
    else {
      StartCoroutine(LoginUser(em, rn, ps));
    }
  }
  
  private IEnumerator LoginUser(string em, int rn, string ps) {
    // The login button is deactivated for the whole attempt, and only OnFailedLogin reactivates
    // it.
    loginButton.Deactivate(false);
    loginSpinner.GetComponent<Renderer>().enabled = true;
    successTextMesh.GetComponent<Renderer>().enabled = false;
    failTextMesh.GetComponent<Renderer>().enabled = false;

    // The message has five semicolon-separated fields: email, nonce, password, device model and
    // device identifier. The encrypted result is appended straight to serverURL, with a bundle
    // parameter added only in AES mode.
    string origMsg = em + ";" + rn + ";" + ps + ";" + SystemInfo.deviceModel + ";" +
                     SystemInfo.deviceUniqueIdentifier;
    string encMsg = Encryption.Encrypt(origMsg);
    string bundleParam =
      Game.ENCRYPTION_MODE == EncryptionMode.AES ? "&bundle=" + Game.bundleID : string.Empty;
    WWW request = new WWW(serverURL + encMsg + bundleParam);
    float startTime = Time.time;

    if (Game.DEBUG_BUILD) {
      Debug.Log("Message sent to server:\nEncoded(" +
        (Game.ENCRYPTION_MODE == EncryptionMode.AES ? "AES" : "Rijndael") + "): " + encMsg);
    }

    // Checks every 0.2 seconds until the request is done or timeout seconds have passed. With the
    // default of 5 seconds that is about 25 checks.
    while (!request.isDone && (Time.time - startTime) < timeout) {
      yield return new WaitForSeconds(0.2f);
    }
    
    // A timeout, a transport error and an empty body each count as a failed login once the request
    // is disposed.
    if (!request.isDone) {
      // Timed out (the server is horribly slow)
      if (Game.DEBUG_BUILD) {
        Debug.LogError("(" + GetType() + ") - Error: Failed to retrive coupon verification: " +
          "Connection timeout", this);
      }
      request.Dispose();
      request = null;

      OnFailedLogin();
    }
    else if (!string.IsNullOrEmpty(request.error)) {
      // We encountered an error (but the server might have returned invalid stuff)
      if (Game.DEBUG_BUILD) {
        Debug.LogError("(" + GetType() + ") - Error: " + request.error, this);
      }
      request.Dispose();
      request = null;

      OnFailedLogin();
    }
    else if (request.text == string.Empty) {
      // The server did not return anything for some reason. G. Close the connection and quit.
      if (Game.DEBUG_BUILD) {
        Debug.LogError("(" + GetType() + ") - Error: Failed to retrive coupon verification: " +
          "Empty response", this);
      }
      request.Dispose();
      request = null;

      OnFailedLogin();
    }
    else {
      // All good, let's parse it.
      byte[] conv = Encryption.Base64UrlDecode(request.text);
      string[] results = System.Text.Encoding.UTF8.GetString(conv, 0, conv.Length).Split(';');
      if (Game.DEBUG_BUILD) {
        Debug.Log("Returned:\nEncoded string: " + request.text + "\nDecoded string: " +
          System.Text.Encoding.UTF8.GetString(conv, 0, conv.Length), this);
      }

      request.Dispose();
      request = null;

      if (results.Length != 3) {
        if (Game.DEBUG_BUILD) {
          Debug.LogError("(" + GetType() + ") - Error: Results length incorrect!", this);
        }
        
        OnFailedLogin();
        yield break;
      }

      string emres = results[0];
      int nRes = -1;
      int r = -1;

      // The echoed email must equal the lowercased email that was sent, and the echoed nonce must
      // equal rn. Together these tie the reply to this attempt.
      if (emres != em) {
        if (Game.DEBUG_BUILD) {
          Debug.LogError("(" + GetType() + ") - Error: Emails not matching!", this);
        }
        OnFailedLogin();
        yield break;
      }

      bool nResult = int.TryParse(results[1], out nRes);
      if (!nResult) {
        if (Game.DEBUG_BUILD) {
          Debug.LogError("(" + GetType() + ") - Error: Unable to Parse n!", this);
        }
        OnFailedLogin();
        yield break;
      }
      if (nRes != rn) {
        if (Game.DEBUG_BUILD) {
          Debug.LogError("(" + GetType() + ") - Error: Numbers not matching!", this);
        }
        OnFailedLogin();
        yield break;
      }

      bool rResult = int.TryParse(results[2], out r);
      if (!rResult) {
        if (Game.DEBUG_BUILD) {
          Debug.LogError("(" + GetType() + ") - Error: Unable to Parse r!", this);
        }
        OnFailedLogin();
        yield break;
      }

      // The cast never fails, so unknown integers reach the default case rather than throwing.
      WWWResponseCodes response = (WWWResponseCodes) r;
      
      switch (response) {
        case WWWResponseCodes.SUCCESS:
          // Success unlocks episode two before loading its title scene. The scene change only
          // happens when the main camera has a MenuLevelManager.
          successTextMesh.GetComponent<Renderer>().enabled = true;
          Game.UnlockEpisode(Episode.EPISODE_TWO);
          MenuLevelManager mlm = Camera.main.GetComponent<MenuLevelManager>();
          if (mlm) {
            mlm.LoadNewLevel(Game.episodes[Episode.EPISODE_TWO].titleScene, true);
          }
          break;

        case WWWResponseCodes.FAIL:
          OnFailedLogin();
          break;

        default:
          if (Game.DEBUG_BUILD) {
            Debug.LogError("(" + GetType() + ") - Error: Unknown response: " + response.ToString(),
                           this);
          }
          OnFailedLogin();
          break;
      }
    }
  }

  /// <summary>
  /// Shared end of every failure path. It shows the failure message, hides the spinner and
  /// reactivates the login button for another try.
  /// </summary>
  private void OnFailedLogin() {
    failTextMesh.GetComponent<Renderer>().enabled = true;
    loginButton.Activate(false);
    loginSpinner.GetComponent<Renderer>().enabled = false;
  }
}
