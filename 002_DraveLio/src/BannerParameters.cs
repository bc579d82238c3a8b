/// <summary>
/// Two records keyed by LINK_ID through IProperty with the same scene and popup target fields.
/// BannerParametersData also maps its SCENE string to a SceneEnum.
/// </summary>
public class BannerActionParameter : IProperty<int>
{
    public int LINK_ID;
    public string SCENE;
    public string SCENE_TAB;
    public string POPUP;
    public string POPUP_TAB;

    public int GetKey()
    {
        return this.LINK_ID;
    }
}

public class BannerParametersData : IProperty<int>
{
    public int LINK_ID;
    public string SCENE;
    public string SCENE_TAB;
    public string POPUP;
    public string POPUP_TAB;

    public int GetKey()
    {
        return this.LINK_ID;
    }

    public SceneEnum GetEnum()
    {
        return SceneEnum.GetEnum(this.SCENE);
    }
}
