// Stand-in for Elvitec's Android plugin (not shipped): the terms-of-use page is shown and accepted at once.
public static class ElvitecAndroidPlugin
{
    public static void ShowTermsOfUse() { MainMenu2.IsShowTermsOfUse = true; }
}
