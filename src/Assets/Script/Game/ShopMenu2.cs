/*
 * Runs a gold shop screen with five paid gold packs and a free-gold button, and starts an in-app
 * purchase when the player confirms a pack. Awake drops any static product list left from before
 * and starts a coroutine to fetch product IDs. Start loads the client data, textures and button
 * rects. OnGUI draws the screen every frame and builds the price labels once, after Products
 * becomes non-null. A pack button opens a confirmation dialog whose callback name is built from
 * the pack's gold quantity, so the reply reaches one of the PurchaseGold methods; that method
 * stores the chosen product in CurrentProducts and hands a market-specific purchase call to an
 * IAPBase coroutine. The per-pack arrays share one index, from 0 for the 40000 gold pack to 4 for
 * the 1000 gold pack.
 */
using UnityEngine;

/// <summary>
/// Each override calls into BaseMenu: Awake and Start call the base first, and OnGUI calls
/// base.OnGUI last, after its own drawing.
/// </summary>
public class ShopMenu2 : BaseMenu {
    /// <summary>
    /// Assigned in the Inspector and set as GUI.skin at the start of every OnGUI pass.
    /// </summary>
    public GUISkin SkinCustom;

    /// <summary>
    /// When true, pack buttons are still drawn but a click opens no dialog; the free-gold button
    /// ignores it. Awake sets it to false.
    /// </summary>
    bool
        _isLoading;

    /// <summary>
    /// Normal pack images, one per entry of _quantityOfGold, loaded in Start with the current
    /// currency in the texture name.
    /// </summary>
    Texture[] _texGolds = new Texture[5];
    /// <summary>
    /// Pressed pack images, loaded in Start alongside the normal ones and indexed the same way.
    /// </summary>
    Texture[] _texGoldsPressed = new Texture[5];
    /// <summary>
    /// Gear strip drawn across the bottom of the screen before the pack buttons.
    /// </summary>
    Texture _texBottomBackground;

    /// <summary>
    /// Button rects for the packs, indexed like _quantityOfGold, so _rectGolds[i], _texGolds[i] and
    /// _quantityOfGold[i] all describe the same pack.
    /// </summary>
    Rect[] _rectGolds = new Rect[5];
    Rect _rectBottomBackground;
    /// <summary>
    /// Placed in the grid cell that is left after the five packs: right column, bottom row.
    /// </summary>
    Rect _rectShopFreeGold;
    /// <summary>
    /// Index 0 is the normal image, index 1 the pressed image; index 0 also sizes the button rect.
    /// </summary>
    Texture[] _texShopFreeGold = new Texture[2];

    /// <summary>
    /// Static, so the value outlives this menu instance. OnGUI waits for it to become non-null
    /// before it builds the price labels, and _GetProduct enumerates it.
    /// </summary>
    public static IAPPID[] Products;
    /// <summary>
    /// Set by each PurchaseGold method just before its purchase coroutine starts. It is null if no
    /// product has the looked-up price.
    /// </summary>
    public static IAPPID CurrentProducts;
    /// <summary>
    /// Null until OnGUI builds it from Products. An entry stays null when no product matches its
    /// price, and the draw loop skips such entries.
    /// </summary>
    PriceTexture[] _priceTextures;

    /// <summary>
    /// Gold per pack. These values also form the texture names and the suffix of the dialog
    /// callback name.
    /// </summary>
    uint[] _quantityOfGold = new uint[] { 40000, 13000, 6000, 3500, 1000 };
    /// <summary>
    /// Price labels for the confirmation dialog, used when PuzzleModel.Currency equals "Won".
    /// </summary>
    string[] _wonPriceOfGold = new string[] { "30,000원", "10,000원", "5,000원", "3,000원", "1,000원" };
    /// <summary>
    /// Price labels used for any other currency; the index matches _quantityOfGold.
    /// </summary>
    string[] _dollarPriceOfGold = new string[] { "$29.99", "$9.99", "$4.99", "$2.99", "$0.99" };

    static int _purchaseFloorNumber = -999;
    /// <summary>
    /// Read-only access to the static floor number; this class has no setter for it.
    /// </summary>
    public static int GetPurchaseFloorNumber() {
        return _purchaseFloorNumber;
    }

    protected override void Awake() {
        base.Awake();
        _isLoading = false;
        // _priceTextures is always null on a fresh instance, so any Products left from an earlier
        // visit is discarded. OnGUI then waits for a new list before it builds labels.
        if(Products != null && _priceTextures == null)
            Products = null;
        // Runs the product ID fetch as a coroutine, so Awake returns without waiting for it.
        StartCoroutine(IAPBase.FetchPIDsFromElvitec());

        OS.LogEvent("ShopMenu");
    }

    // Use this for initialization
    protected override void Start () {
        base.Start();
        // The slot must be set before the load on the next line, so the shop always loads the
        // client data for slot 0.
        PuzzleModel.Singleton.ClientSlotNo = 0;
        PuzzleModel.Singleton.LoadFromFileForClientData();
        // Prepares the bottom icons that OnGUI draws with DrawBottomIcon(true).
        InitBottomIcon(true);
        string currency = PuzzleModel.Currency;
        Background.guiTexture.texture = LoadTexture("ShopMenu_BackGroundPlate");
        _texBottomBackground = LoadTexture("Common_BottomGears");
        _rectBottomBackground = StratchRect.BottomByFixedScale(0.5f, 1f, _texBottomBackground);

        for (int i = 0; i < 5; i++) {
            // Example: for quantity 40000 and currency Won, this loads "ShopMenu_Gold0_40000_Won".
            // The Gold1 name on the next line is the pressed image.
            _texGolds[i] = LoadTexture("ShopMenu_Gold0_" + _quantityOfGold[i] + "_" + currency);
            _texGoldsPressed[i] = LoadTexture("ShopMenu_Gold1_" + _quantityOfGold[i] + "_" + currency);
        }

        _texShopFreeGold[0] = LoadTexture("ShopMenu_FreeGold0");
        _texShopFreeGold[1] = LoadTexture("ShopMenu_FreeGold1");

        // Each rect gives three candidate placements, and GetResolution chooses one. The first
        // candidates form a two-column grid at x 0.280 and 0.720, with rows at y 0.325, 0.5085 and
        // 0.692.
        _rectGolds[0] = GetResolution(//스케일 조정, 오프셋 조정
             StratchRect.Center(0.280f, 0.325f, _texGolds[0]), 
             StratchRect.Center(0.297f, 0.332f, _texGolds[0]),
             StratchRect.Center(0.269f, 0.323f, _texGolds[0]));
        // Right column, top row, using mirrored x values of pack 0.
        _rectGolds[1] = GetResolution(
             StratchRect.Center(0.720f, 0.325f, _texGolds[1]),
             StratchRect.Center(0.703f, 0.332f, _texGolds[1]),
             StratchRect.Center(0.731f, 0.323f, _texGolds[1]));
        // Left column, middle row.
        _rectGolds[2] = GetResolution(
             StratchRect.Center(0.280f, 0.5085f, _texGolds[2]),
             StratchRect.Center(0.297f, 0.515f, _texGolds[2]),
             StratchRect.Center(0.269f, 0.5025f, _texGolds[2]));
        // Right column, middle row.
        _rectGolds[3] = GetResolution(
             StratchRect.Center(0.720f, 0.5085f, _texGolds[3]),
             StratchRect.Center(0.703f, 0.515f, _texGolds[3]),
             StratchRect.Center(0.731f, 0.5025f, _texGolds[3]));
        // Left column, bottom row. Its right-hand neighbour is the free-gold button.
        _rectGolds[4] = GetResolution(
             StratchRect.Center(0.280f, 0.6920f, _texGolds[4]),
             StratchRect.Center(0.297f, 0.698f, _texGolds[4]),
             StratchRect.Center(0.269f, 0.6820f, _texGolds[4]));

        // Same coordinates as a right-column, bottom-row pack, sized from the normal free-gold
        // image.
        _rectShopFreeGold = GetResolution(
            StratchRect.Center(0.720f, 0.6920f, _texShopFreeGold[0]),
            StratchRect.Center(0.703f, 0.698f, _texShopFreeGold[0]),
            StratchRect.Center(0.731f, 0.6820f, _texShopFreeGold[0]));
    }
    
    /// <summary>
    /// Swaps FadeOutClip onto the main camera's audio source and plays it from the start. A new
    /// click therefore cuts off any sound still playing on that source.
    /// </summary>
    void PlayClickSound() {
        Camera.main.audio.clip = FadeOutClip;
        Camera.main.audio.Play();
    }

    /// <summary>
    /// Linear search for the first product whose Price equals the argument exactly; returns null if
    /// none matches. Products must be non-null, because it is enumerated without a check. Callers
    /// pass won prices, so 30000 finds the product for the 40000 gold pack.
    /// </summary>
    IAPPID _GetProduct(float price) {
        foreach(IAPPID product in Products) {
            if(product.Price == price)
                return product;
        }
        return null;
    }

    protected override void OnGUI () {
        GUI.skin = SkinCustom;
        // The area covers the whole screen. GUILayout.EndArea below must stay paired with it.
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        // Shows the ProtectedGold value from the client data, not the Gold field that
        // ChargeFreeGold2 adds to.
        DrawMyScoreOnGUI(PuzzleModel.Singleton.ClientData.ProtectedGold);
        GUI.DrawTexture(_rectBottomBackground, _texBottomBackground);
        for(int i = 0; i<5; i++) {
            // The button is evaluated before _isLoading, so it is drawn and reacts to clicks even
            // while loading; only the dialog is suppressed.
            if(StratchGUI.Button(_rectGolds[i], _texGolds[i], _texGoldsPressed[i]) && !_isLoading) {
                PlayClickSound();
                // Each "AAA" placeholder becomes the gold quantity, e.g. "40000" for index 0.
                string msgNeed = DialogManager.GetSentence("SHOP_NEED_GOLD").Replace("AAA", _quantityOfGold[i] + "");
                // "BBB" becomes the price label for the current currency, e.g. "$29.99" for index
                // 0 when the currency is not "Won".
                string msgContext = DialogManager.GetSentence("SHOP_DIS_GOLD").Replace("AAA", _quantityOfGold[i] + "").Replace("BBB", PuzzleModel.Currency.Equals("Won")? _wonPriceOfGold[i]: _dollarPriceOfGold[i]);
                // The callback name is "PurchaseGold" plus the quantity, e.g. index 4 gives
                // "PurchaseGold1000". Every entry of _quantityOfGold therefore needs a public
                // method of exactly that name on this object.
                OS.ShowDialog(msgNeed, msgContext, DialogManager.GetSentence("DIA-YES"), DialogManager.GetSentence("DIA-NO")
                            , this.gameObject, "PurchaseGold"+ _quantityOfGold[i]); 
            }
               
        }
        // Unlike the pack buttons, this button does not check _isLoading.
        if ( StratchGUI.Button ( _rectShopFreeGold, _texShopFreeGold [0], _texShopFreeGold [1]) ) {
            // With no network, the player gets the connection notice dialog instead of the
            // free-gold offer.
            if ( OS.IsConnectedNetwork () ) {
                // Passes this object and the callback name "ChargeFreeGold" to the free-gold
                // request.
                OS.ShowFreeGold ( this.gameObject, "ChargeFreeGold");
            }
            else {
                // 체크 네트워크 메시지 띄워줌
                OS.ShowDialog ( DialogManager.GetSentence ("CHECK_NOTICE"), DialogManager.GetSentence("CHECK_CONNECTION") , DialogManager.GetSentence ("DIA-YES"), this.gameObject, "DummyMethod");
            }
        }

        // Runs on one frame only: the first frame on which Products is set builds the labels.
        // Drawing starts on the next frame through the else branch.
        if(Products != null && _priceTextures == null) {
            _priceTextures = new PriceTexture[5];
            {
                // Each block looks up one won price and, if it is found, builds a label of
                // product.Count followed by "G". The label is centred just above the matching pack
                // button, e.g. y 0.291 above the button centre at 0.325 for index 0.
                IAPPID product = _GetProduct(30000);
                if(product != null) {
                    _priceTextures[0] = new PriceTexture();
                    _priceTextures[0].AllocateTexture(product.Count + "G");
                    _priceTextures[0].Center = GetResolution(
                        new Vector2(0.280f,0.29099998f),
                        new Vector2(0.297f,0.297f),
                        new Vector2(0.269f,0.293f));
                }
            }
            {
                // Price 10000 belongs to the 13000 gold pack at index 1.
                IAPPID product = _GetProduct(10000);
                if(product != null) {
                    _priceTextures[1] = new PriceTexture();
                    _priceTextures[1].AllocateTexture(product.Count + "G");
                    _priceTextures[1].Center = GetResolution(
                        new Vector2(0.720f,0.29099998f),
                        new Vector2(0.703f,0.297f),
                        new Vector2(0.731f,0.293f));
                }
            }
            {
                // Price 5000 belongs to the 6000 gold pack at index 2.
                IAPPID product = _GetProduct(5000);
                if(product != null) {
                    _priceTextures[2] = new PriceTexture();
                    _priceTextures[2].AllocateTexture(product.Count + "G");
                    _priceTextures[2].Center = GetResolution(
                        new Vector2(0.280f,0.47449997f),
                        new Vector2(0.297f,0.48f),
                        new Vector2(0.269f,0.4725f));
                }
            }
            {
                // Price 3000 belongs to the 3500 gold pack at index 3.
                IAPPID product = _GetProduct(3000);
                if(product != null) {
                    _priceTextures[3] = new PriceTexture();
                    _priceTextures[3].AllocateTexture(product.Count + "G");
                    _priceTextures[3].Center = GetResolution(
                        new Vector2(0.720f,0.47449997f),
                        new Vector2(0.703f,0.48f),
                        new Vector2(0.731f,0.4725f));
                }
            }
            {
                // Price 1000 belongs to the 1000 gold pack at index 4.
                IAPPID product = _GetProduct(1000);
                if(product != null) {
                    _priceTextures[4] = new PriceTexture();
                    _priceTextures[4].AllocateTexture(product.Count + "G");
                    _priceTextures[4].Center = GetResolution(
                        new Vector2(0.280f,0.658f),
                        new Vector2(0.297f,0.663f),
                        new Vector2(0.269f,0.652f));
                }
            }
        }
        else if (_priceTextures != null) {
            foreach (PriceTexture _priceTexture in _priceTextures) {
                // Skips the entries left null for prices that had no product.
                if (_priceTexture != null) _priceTexture.Draw();
            }
        }

        // Drawn after the packs and labels, so the bottom icons appear on top of them.
        DrawBottomIcon(true);
        GUILayout.EndArea();
        // Called after EndArea, so BaseMenu draws outside this full-screen area.
        base.OnGUI();

    }

    /// <summary>
    /// Dialog callback for the 1000 gold pack; it acts only when the pressed button is "Yes".
    /// Besides the network check, it also shows the connection dialog and stops when IAPBase.SeqNo
    /// is empty.
    /// </summary>
    public void PurchaseGold1000(string selectedButton) {
        if(selectedButton == "Yes") {
            if(!OS.IsConnectedNetwork() || IAPBase.SeqNo.Equals(string.Empty)) {
                OS.ShowDialog(DialogManager.GetSentence("CHECK_NOTICE"), DialogManager.GetSentence("CHECK_CONNECTION"), DialogManager.GetSentence("DIA-YES"), this.gameObject, "DummyMethod");
                return;
            }

            // Uses the won price 1000. This is set before the coroutine starts, so the purchase
            // flow that follows can read which product was chosen.
            CurrentProducts = _GetProduct(1000);
            // The delegate is built here and passed to the coroutine rather than called directly.
            // It calls the purchase method for the current PuzzleModel.TypeOfMarket, and a market
            // value that is not listed does nothing.
            IAPBase.QueryMarketProcess function = delegate() {
                switch(PuzzleModel.TypeOfMarket) {
                case TypeOfMarket.Tstore:
                    IAPTstore.PurchaseGold1000();
                    break;
                case TypeOfMarket.OllehMarket:
                    IAPOllehMarket.PurchaseGold1000();
                    break;
                case TypeOfMarket.OZStore:
                    IAPOZStore.PurchaseGold1000();
                    break;
                case TypeOfMarket.GooglePlay:
                    IAPGooglePlay.PurchaseGold1000();
                    break;
                case TypeOfMarket.Nstore:
                    IAPNstore.PurchaseGold1000();
                    break;
                }
            };
            // Started on this MonoBehaviour, so Unity stops the coroutine if this object is
            // destroyed.
            StartCoroutine(IAPBase.PurchaseItemFromElvitecToMarket(this, function));
        }
    }
    
    /// <summary>
    /// Dialog callback for the 3500 gold pack; it acts only on "Yes" and needs a network
    /// connection.
    /// </summary>
    public void PurchaseGold3500(string selectedButton) {
        if(selectedButton == "Yes") {
            if(!OS.IsConnectedNetwork()) {
                OS.ShowDialog(DialogManager.GetSentence("CHECK_NOTICE"), DialogManager.GetSentence("CHECK_CONNECTION"), DialogManager.GetSentence("DIA-YES"), this.gameObject, "DummyMethod");
                return;
            }

            // The 3500 gold pack is looked up by the won price 3000.
            CurrentProducts = _GetProduct(3000);
            IAPBase.QueryMarketProcess function = delegate() {
                switch(PuzzleModel.TypeOfMarket) {
                case TypeOfMarket.Tstore:
                    IAPTstore.PurchaseGold3500();
                    break;
                case TypeOfMarket.OllehMarket:
                    IAPOllehMarket.PurchaseGold3500();
                    break;
                case TypeOfMarket.OZStore:
                    IAPOZStore.PurchaseGold3500();
                    break;
                case TypeOfMarket.GooglePlay:
                    IAPGooglePlay.PurchaseGold3500();
                    break;
                case TypeOfMarket.Nstore:
                    IAPNstore.PurchaseGold3500();
                    break;
                }
            };
            StartCoroutine(IAPBase.PurchaseItemFromElvitecToMarket(this, function));
        }
    }
    
    /// <summary>
    /// Dialog callback for the 6000 gold pack; it acts only on "Yes" and needs a network
    /// connection.
    /// </summary>
    public void PurchaseGold6000(string selectedButton) {
        if(selectedButton == "Yes") {
            if(!OS.IsConnectedNetwork()) {
                OS.ShowDialog(DialogManager.GetSentence("CHECK_NOTICE"), DialogManager.GetSentence("CHECK_CONNECTION"), DialogManager.GetSentence("DIA-YES"), this.gameObject, "DummyMethod");
                return;
            }

            // The 6000 gold pack is looked up by the won price 5000.
            CurrentProducts = _GetProduct(5000);
            IAPBase.QueryMarketProcess function = delegate() {
                switch(PuzzleModel.TypeOfMarket) {
                case TypeOfMarket.Tstore:
                    IAPTstore.PurchaseGold6000();
                    break;
                case TypeOfMarket.OllehMarket:
                    IAPOllehMarket.PurchaseGold6000();
                    break;
                case TypeOfMarket.OZStore:
                    IAPOZStore.PurchaseGold6000();
                    break;
                case TypeOfMarket.GooglePlay:
                    IAPGooglePlay.PurchaseGold6000();
                    break;
                case TypeOfMarket.Nstore:
                    IAPNstore.PurchaseGold6000();
                    break;
                }
            };
            StartCoroutine(IAPBase.PurchaseItemFromElvitecToMarket(this, function));
        }
    }
    
    /// <summary>
    /// Dialog callback for the 13000 gold pack; it acts only on "Yes" and needs a network
    /// connection.
    /// </summary>
    public void PurchaseGold13000(string selectedButton) {
        if(selectedButton == "Yes") {
            if(!OS.IsConnectedNetwork()) {
                OS.ShowDialog(DialogManager.GetSentence("CHECK_NOTICE"), DialogManager.GetSentence("CHECK_CONNECTION"), DialogManager.GetSentence("DIA-YES"), this.gameObject, "DummyMethod");
                return;
            }

            // The 13000 gold pack is looked up by the won price 10000.
            CurrentProducts = _GetProduct(10000);
            IAPBase.QueryMarketProcess function = delegate() {
                switch(PuzzleModel.TypeOfMarket) {
                case TypeOfMarket.Tstore:
                    IAPTstore.PurchaseGold13000();
                    break;
                case TypeOfMarket.OllehMarket:
                    IAPOllehMarket.PurchaseGold13000();
                    break;
                case TypeOfMarket.OZStore:
                    IAPOZStore.PurchaseGold13000();
                    break;
                case TypeOfMarket.GooglePlay:
                    IAPGooglePlay.PurchaseGold13000();
                    break;
                case TypeOfMarket.Nstore:
                    IAPNstore.PurchaseGold13000();
                    break;
                }
            };
            StartCoroutine(IAPBase.PurchaseItemFromElvitecToMarket(this, function));
        }
    }
    
    /// <summary>
    /// Dialog callback for the 40000 gold pack; it acts only on "Yes" and needs a network
    /// connection.
    /// </summary>
    public void PurchaseGold40000(string selectedButton) {
        if(selectedButton == "Yes") {
            if(!OS.IsConnectedNetwork()) {
                OS.ShowDialog(DialogManager.GetSentence("CHECK_NOTICE"), DialogManager.GetSentence("CHECK_CONNECTION"), DialogManager.GetSentence("DIA-YES"), this.gameObject, "DummyMethod");
                return;
            }

            // The 40000 gold pack is looked up by the won price 30000.
            CurrentProducts = _GetProduct(30000);
            IAPBase.QueryMarketProcess function = delegate() {
                switch(PuzzleModel.TypeOfMarket) {
                case TypeOfMarket.Tstore:
                    IAPTstore.PurchaseGold40000();
                    break;
                case TypeOfMarket.OllehMarket:
                    IAPOllehMarket.PurchaseGold40000();
                    break;
                case TypeOfMarket.OZStore:
                    IAPOZStore.PurchaseGold40000();
                    break;
                case TypeOfMarket.GooglePlay:
                    IAPGooglePlay.PurchaseGold40000();
                    break;
                case TypeOfMarket.Nstore:
                    IAPNstore.PurchaseGold40000();
                    break;
                }
            };
            StartCoroutine(IAPBase.PurchaseItemFromElvitecToMarket(this, function));
        }
    }

    /// <summary>
    /// Adds a gold amount given as text to the client data and saves it. Any exception along the
    /// way is logged and otherwise swallowed.
    /// </summary>
    public void ChargeFreeGold2 ( string strGold ) {
        try {
            // Convert.ToUInt32 throws on non-numeric text or on values outside 0 to 4294967295,
            // such as "-5"; control then jumps to the catch and the gold stays unchanged. A null
            // string gives 0.
            uint nGold = System.Convert.ToUInt32 ( strGold );
            PuzzleModel.Singleton.ClientData.Gold += nGold;
            // Saving happens only after the addition succeeds, so a failed parse writes nothing.
            PuzzleModel.Singleton.SaveToFileForClientData ( );
        }
        catch ( System.Exception exception ) {
            Debug.Log ( "Error Msg." + exception.Message );
        }
    }

}
