// Localisation: texts by term from data/Localization/terms.tsv, through the Localize
// component and MonsterUtility.Localize; an unknown term as each of them handles it.
using UnityEngine;
using Xunit;

public class LocalisationTests : GameTest
{
    T Get<T>(string path) where T : Component { return host.commands.Find(path, false).GetComponent<T>(); }

    [Fact]
    public void ScreensShowTheTextsOfTheirTerms()
    {
        Boot();
        Assert.Equal("Sign in with Facebook", Get<UILabel>("Game/UI/Menu/Start/SignInFacebook/Label").text);

        // The loading screen shows a hint from its second showing on (the first was at boot).
        UnityEngine.Random.seed = 1;
        Singleton<MenuMainScript>.Instance.ActivateLoadingScreen();
        Assert.True(host.commands.Find("Game/UI/Menu/Loading/Screen/Hint", false).activeSelf);
        I2.Loc.Localize hint = Get<I2.Loc.Localize>("Game/UI/Menu/Loading/Screen/Hint/Text");
        Assert.Matches("^Hints/loc_hint_(0[1-9]|1[0-2])$", hint.Term);
        Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation(hint.Term), Get<UILabel>("Game/UI/Menu/Loading/Screen/Hint/Text").text);
        Assert.False(string.IsNullOrEmpty(Get<UILabel>("Game/UI/Menu/Loading/Screen/Hint/Text").text));
    }

    [Fact]
    public void AnUnknownTermShowsAsAnErrorOrLeavesTheLabel()
    {
        Boot();
        Assert.Equal("Log out", MonsterUtility.Localize("Menus/loc_men_logout"));
        Assert.Equal("LocError:Menus/loc_no_such_term", MonsterUtility.Localize("Menus/loc_no_such_term"));

        UILabel label = Get<UILabel>("Game/UI/Menu/Loading/Screen/Hint/Text");
        label.text = "before";
        Get<I2.Loc.Localize>("Game/UI/Menu/Loading/Screen/Hint/Text").Term = "Hints/loc_hint_99";
        Assert.Equal("before", label.text);
        Assert.Null(new GameObject("Source").AddComponent<I2.Loc.LanguageSource>().GetTermData("Hints/loc_hint_99"));
    }
}
