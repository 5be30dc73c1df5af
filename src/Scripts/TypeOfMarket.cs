/// <summary>
/// 출시 마켓의 종류
/// </summary>
public enum TypeOfMarket
{
    Tstore,
    OllehMarket,
    OZStore,
    Nstore,
    GooglePlay,
    AppStore,
}

/// <summary>
/// 가격 표시 통화
/// </summary>
public enum TypeOfCurrency
{
    Won,
    Dollar,
}
