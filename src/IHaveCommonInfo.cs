/// <summary>
/// A name, and a name with a description, for items that carry common info.
/// </summary>
public interface IHaveName {
	string Name { get; }
}

public interface IHaveCommonInfo : IHaveName {
	string Description { get; }
}
