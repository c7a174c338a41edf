using System;
using BattleMechs.Client.Message;

/// <summary>
/// Creates a ResourceBaseInfo with the given type id, level and rank.
/// </summary>
[Serializable] // must be serializable to pack this structure to bundle and get it from bundle (true type but in string representation) 
public class ResourceBaseInfo : IdWithType {
	public ResourceBaseInfo(string typeId, int level, int rank)
	{
		this.typeId = typeId; 
		this.level = level; 
		this.rank = rank; 
	}
	
}
