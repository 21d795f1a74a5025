/// <summary>
/// Whether the build is free or paid.
/// </summary>
public enum AppPricing {
	FreeApp,
	PayApp
}

public enum Language {
	English,
	Korean,
}

public enum  Platform{
	IPhone,
	IPad,
	Android,
	Universal,
	Kindle,
}
