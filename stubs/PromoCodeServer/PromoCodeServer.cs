// Stand-in for the promo code service (not available): there is no server to check codes, so every code is refused.
using System;

public class PromoCodeServer
{
    public static readonly PromoCodeServer instance = new PromoCodeServer();

    public event Action<string> OnCodeRedeemSuccess;
    public event Action<string> OnCodeRedeemFailure;

    public void RedeemPromoCode(string code)
    {
        if (OnCodeRedeemFailure != null)
            OnCodeRedeemFailure("code not valid");
    }
}
