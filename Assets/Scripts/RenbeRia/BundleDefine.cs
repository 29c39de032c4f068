namespace RenbeRia
{
    /// <summary>
    /// 번들 로딩시 정의되어 있는 폴더 경로로 찾기위해 분리
    /// </summary>
    public enum eBundleLoadType
    {
        BLT_CHAR = 0,       // BUNDLE_CHAR
        BLT_NPC,
        BLT_OBJECT,
        BLT_MONSTER,
        BLT_MAP,
        BLT_EFFECT,
        BLT_MISC,
        BLT_WEAPON,
        BLT_SOUND,

        MAX_BUNDLELOAD_NUM,
    }

    /// <summary>
    /// BUNDLE_NONE = 0 is the default for a bundle whose type was never set.
    /// </summary>
    public enum eBundleType
    {
        BUNDLE_NONE = 0,        // 번들타입 미지정
        BUNDLE_TEXT,            // xml 파일등 확장자 text
        BUNDLE_TEXTURE,         // png, jpg 등
        BUNDLE_MATERIAL,        // Material 구성
        BUNDLE_OBJECT,          // 3d 오브젝트(모델)만 묶인것
        BUNDLE_SCENE,           // 씬을 통채로 묶은것
    };
}
