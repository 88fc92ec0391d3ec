/*
 * Builds every popup from code at runtime under one popup parent, held by a single instance that
 * survives scene loads. Each Create method makes a popup of the right kind through CreatePopup,
 * which adds the component and its child parts while the object is switched off. The method then
 * hands the texts, buttons and callbacks to that popup's FillPopup. One loading popup at a time is
 * tracked so that later code can end it, and the error and purchase paths close it before showing
 * their result. The store lists the backend's items as scroll buttons and runs a purchase through
 * the billing service and then the backend.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using LetrzBackend;

public class PopupManager : MonoBehaviour
{
    #region Variables

    public enum PopupStyle
    {
        horizontalButtons
    }

    public delegate void EmailInputDelegate(string email, string password, string passwordCheck);

    /// <summary>
    /// Only the title, body and confirm callback are required here. The caller sets the other
    /// fields before passing the object to CreateEmailInputPopup.
    /// </summary>
    public class CreateEmailInputPopupParameters
    {
        public string Title;
        public string Body;
        public EmailInputDelegate OnConfirm;
        public Action ButtonCancelCallback;
        public string EmailInput;
        public string PasswordInput;
        public string PasswordCheckInput;
        public string EmailInputPlaceholder;
        public string PasswordInputPlaceholder;
        public string PasswordCheckInputPlaceholder;
        public string ButtonCancel;
        public string ButtonConfirm;
        public bool PasswordCheckEnabled;

        public CreateEmailInputPopupParameters(string title, string body, EmailInputDelegate onConfirm)
        {
            Title = title;
            Body = body;
            OnConfirm = onConfirm;
        }
    }

    /// <summary>
    /// Set by the first instance to wake; other code reaches the popups through it.
    /// </summary>
    public static PopupManager instance;

    // every popup is placed under this
    public RectTransform popupParent;

    /// <summary>
    /// The open loading popup, or null. CreateLoadingPopup uses it to skip a second popup, and
    /// DestroyLoadingPopup uses it to end the open one.
    /// </summary>
    LoadingPanelVisuals loadingPopup;

    #endregion Variables
    #region MonoBehaviour methods

    void Awake()
    {
        // singleton
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A second PopupManager, such as another copy made by Managers, is destroyed at once.
            // It returns before DontDestroyOnLoad, so only the first instance lives on.
            DestroyImmediate(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    #endregion MonoBehaviour methods
    #region Create Popups

    public void CreateStandardPopup(string title, string body, PopupStyle style, string buttonA, string buttonB = null,
        Action callbackA = null, Action callbackB = null)
    {
        CreatePopup<PopupVisuals>().FillPopup(title, body, style, buttonA, buttonB, callbackA, callbackB);
    }

    public void CreateScrollPopup(string title, string body, PopupScrollItem[] items, PopupStyle style, string buttonA,
        string buttonB = null, Action callbackA = null, Action callbackB = null)
    {
        CreatePopup<PopupScrollVisuals>().FillPopup(title, body, items, style, buttonA, buttonB, callbackA, callbackB);
    }

    public void CreateInputPopup(string title, string body, string placeholder, PopupInputVisuals.InputDelegate onInput,
        string inputText, PopupStyle style, string buttonA, string buttonB, Action callbackA, Action callbackB)
    {
        CreatePopup<PopupInputVisuals>().FillPopup(title, body, placeholder, onInput, inputText, style, buttonA, buttonB, callbackA, callbackB);
    }

    public void CreateEmailInputPopup(CreateEmailInputPopupParameters parameters)
    {
        CreatePopup<PopupEmailInputVisuals>().FillPopup(parameters);
    }

    public void CreateLoadingPopup()
    {
        // Calls made while a loading popup is showing are ignored, so overlapping loads share one
        // loading popup.
        if (loadingPopup != null)
            return;

        loadingPopup = CreateChild<LoadingPanelVisuals>(popupParent, "LoadingPopup");
        loadingPopup.StartLoading();
    }

    public void DestroyLoadingPopup()
    {
        // With no loading popup open, this only clears the field.
        if (loadingPopup != null)
            loadingPopup.StopLoading();
        loadingPopup = null;
    }

    // ends the loading popup and shows the error's message from the terms under locPrefix
    public void CreateErrorPopup(BackendError error, string locPrefix)
    {
        // The loading popup is closed first, so a caller that opened one can pass this straight on
        // as its backend error handler.
        DestroyLoadingPopup();
        error.GetLocalizedMessage(locPrefix, out string errorTitle, out string errorMessage);
        CreateStandardPopup(errorTitle, errorMessage, PopupStyle.horizontalButtons, "Buttons/Continue");
    }

    // lists the store's items; choosing one buys it
    public void CreateStorePopup(string backLabel, Action onBack = null)
    {
        List<PopupScrollItem> items = new List<PopupScrollItem>();
        foreach (BackendStoreItem item in Backend.Instance.Store.Items)
        {
            // A copy for each item, so each button's delegate buys the item it was made for.
            BackendStoreItem storeItem = item;
            items.Add(new PopupScrollButton(item.Name, delegate { PurchaseStoreItem(storeItem); }));
        }

        // backLabel and onBack go to button A; button B is left out.
        CreateScrollPopup("Store/Header", null, items.ToArray(), PopupStyle.horizontalButtons, backLabel, null, onBack);
    }

    // builds a popup of the given kind; no prefabs: its parts are made here
    public T CreatePopup<T>() where T : PopupVisuals
    {
        GameObject popupObject = new GameObject(typeof(T).Name);
        // The object is switched off first because Unity waits to run Awake and OnEnable on an
        // inactive object. The new components therefore wake only after every reference below is
        // set.
        popupObject.SetActive(false);
        popupObject.transform.SetParent(popupParent);
        T popup = popupObject.AddComponent<T>();

        popup.panel = CreateChild<RectTransform>(popupObject.transform, "Panel").gameObject;
        popup.header = CreateChild<Text>(popup.panel.transform, "Header");
        popup.body = CreateChild<Text>(popup.panel.transform, "Body");
        popup.buttonA = CreateChild<Button>(popup.panel.transform, "ButtonA");
        popup.buttonALabel = CreateChild<Text>(popup.buttonA.transform, "Label");
        popup.buttonB = CreateChild<Button>(popup.panel.transform, "ButtonB");
        popup.buttonBLabel = CreateChild<Text>(popup.buttonB.transform, "Label");

        // These type checks are independent, so a popup type that is several of these kinds gets
        // each set of parts.
        PopupInputVisuals inputPopup = popup as PopupInputVisuals;
        if (inputPopup != null)
            inputPopup.inputPlaceholder = CreateInput(popup.panel.transform, "Input", out inputPopup.input);

        PopupEmailInputVisuals emailPopup = popup as PopupEmailInputVisuals;
        if (emailPopup != null)
        {
            emailPopup.emailPlaceholder = CreateInput(popup.panel.transform, "EmailInput", out emailPopup.emailInput);
            emailPopup.passwordPlaceholder = CreateInput(popup.panel.transform, "PasswordInput", out emailPopup.passwordInput);
            emailPopup.passwordCheckPlaceholder = CreateInput(popup.panel.transform, "PasswordCheckInput", out emailPopup.passwordCheckInput);
        }

        PopupScrollVisuals scrollPopup = popup as PopupScrollVisuals;
        if (scrollPopup != null)
        {
            scrollPopup.scrollRect = CreateChild<ScrollRect>(popup.panel.transform, "Scroll");
            scrollPopup.scrollRectLayout = scrollPopup.scrollRect.gameObject.AddComponent<LayoutElement>();
            scrollPopup.scrollItemsContainer = CreateChild<RectTransform>(scrollPopup.scrollRect.transform, "Items");
            scrollPopup.headerBlockDividerPrefab = CreateChild<RectTransform>(popupObject.transform, "BlockDivider").gameObject;
            scrollPopup.scrollHeaderPrefab = CreateChild<PopupScrollHeaderVisuals>(popupObject.transform, "ScrollHeader");
            scrollPopup.scrollHeaderPrefab.label = CreateChild<Text>(scrollPopup.scrollHeaderPrefab.transform, "Label");
            scrollPopup.scrollButtonPrefab = CreateChild<PopupScrollButtonVisuals>(popupObject.transform, "ScrollButton");
            scrollPopup.scrollButtonPrefab.label = CreateChild<Text>(scrollPopup.scrollButtonPrefab.transform, "Label");
        }

        PopupScrollFacebookVisuals facebookPopup = popup as PopupScrollFacebookVisuals;
        if (facebookPopup != null)
        {
            facebookPopup.facebookItemPrefab = CreateChild<PopupScrollFacebookItemVisuals>(popupObject.transform, "FacebookItem");
            facebookPopup.facebookItemPrefab.label = CreateChild<Text>(facebookPopup.facebookItemPrefab.transform, "Label");
            facebookPopup.facebookItemPrefab.subNameText = CreateChild<Text>(facebookPopup.facebookItemPrefab.transform, "SubName");
            facebookPopup.facebookItemPrefab.selectButton = CreateChild<Button>(facebookPopup.facebookItemPrefab.transform, "SelectButton");
            AvatarController avatar = CreateChild<AvatarController>(facebookPopup.facebookItemPrefab.transform, "Avatar");
            // The avatar's visuals and controller are linked both ways, as Scenes.Avatar does for
            // the scene avatars.
            avatar.visuals = avatar.gameObject.AddComponent<AvatarVisuals>();
            avatar.visuals.controller = avatar;
            facebookPopup.facebookItemPrefab.avatar = avatar;
            facebookPopup.facebookItemPrefab.coloredVisuals = new Graphic[0];
            facebookPopup.facebookItemPrefab.addVisuals = new GameObject[0];
            facebookPopup.facebookItemPrefab.addedVisuals = new GameObject[0];
            CreateChild<Button>(popupObject.transform, "ButtonInvite").onClick.AddListener(facebookPopup.Button_Invite);
        }

        // Switching the object on runs the components' Awake with their parts in place. The Create
        // methods call FillPopup only after this returns.
        popupObject.SetActive(true);
        return popup;
    }

    /// <summary>
    /// SetParent with one argument keeps the child's world position, unlike Scenes.Child, which
    /// passes false.
    /// </summary>
    static T CreateChild<T>(Transform parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent);
        return child.AddComponent<T>();
    }

    // an input field and its placeholder text
    static Text CreateInput(Transform parent, string name, out InputField input)
    {
        // The field goes out through input, and its child placeholder Text is returned.
        input = CreateChild<InputField>(parent, name);
        return CreateChild<Text>(input.transform, "Placeholder");
    }

    #endregion Create Popups
    #region Store

    void PurchaseStoreItem(BackendStoreItem item)
    {
        // The loading popup stays until the backend answers or a step fails. Each failure goes
        // through onError, and so through CreateErrorPopup, which closes it.
        CreateLoadingPopup();

        Backend.ErrorDelegate onError = err => CreateErrorPopup(err, "Store/Purchase/Errors/");

        // the billing service answers; a paid purchase is validated and credited by the backend
        StoreController.InitiatePurchase(item.ID, delegate (Product product)
        {
            // The product's receipt and signature go to the backend only after the store reports
            // success, and the success popup comes from the backend's callback.
            Backend.Instance.Store.PurchaseGooglePlayItem(item, product.receipt, product.signature, delegate ()
            {
                DestroyLoadingPopup();
                CreateStandardPopup("Store/Purchase/Success-Title", "Store/Purchase/Success-Body", PopupStyle.horizontalButtons, "Buttons/Continue");
            }, onError);
        }, delegate (Product product, PurchaseFailureReason reason)
        {
            // The failure reason becomes the error code string, for example
            // PurchaseFailureReason.UserCancelled becomes "UserCancelled". It is shown through the
            // same error path as a backend failure.
            onError(new BackendError { ErrorCodeString = reason.ToString() });
        });
    }

    #endregion Store
}
