/*
 * Holds elements with a sliding window that runs from StartPos up to, but not including, EndPos.
 * Example: with five elements and a window of 0 to 3, GetNextElement returns index 3 and moves the
 * window to 1 to 4. In inverse order, additions go to the front, and the window indices shift so
 * they stay on the same elements.
 */
using System.Collections.Generic;


public class ListElementsCache<T>
{
	public bool InverseOrder = false;
	List<T> _cache = new List<T>();
	
	
	
	public ListElementsCache () 
	{
	}

	public void Add(T newElement, bool elementShown=false) 
	{
		if ( InverseOrder )
		{
			_cache.Insert(0, newElement);
			
			if (elementShown)
			{
				StartPos--;
				if (StartPos<0)
					StartPos=0;
			}
			else
			{
				StartPos++;
			}
			EndPos++;
			
		}
		else
		{
			_cache.Add(newElement);		
			if (elementShown)
				EndPos++;		
		}
	
	}

	public void AddRange(List<T> elements) 
	{
		_cache.AddRange (elements);
	
	}

	public int StartPos { get; private set;  }
	public int EndPos { get; private set; }
	
	public void Clear()
	{
		_cache = new List<T>();
		StartPos=0;
		EndPos=0;
	}

	public bool HasNextElement()
	{
		return (_cache.Count >= EndPos+1);
	}
	
	
	public bool HasPrevElement()
	{
		return (0<= StartPos-1);
	}

	public int ElementsLeftInCache
	{
		get
		{
			return _cache.Count-EndPos-1;
		}
	}

	
	public object GetNextElement () 
	{
		if ( _cache.Count >= EndPos+1)
		{
			StartPos++;
			return _cache[EndPos++];
		}
		// Null marks the end, so for a value-type T a null result means there is no element rather
		// than a value.
		return null;
	}	

	
	
	
	public object GetPrevElement () 
	{
		if ( StartPos > 0)
		{			
			StartPos--;
			EndPos--;	
			
			return _cache[StartPos];
		}
		return null;
	}	


	
	public List<T> GetList()
	{
		return _cache;
	}
}
