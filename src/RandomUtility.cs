/*
 * Draws count distinct random ints in [min, max) by retrying each draw until it differs from all
 * earlier ones.
 */
using UnityEngine;

public class RandomUtility
{
	  public static int[] GenerateUnique( int count, int min, int max )
	  {
	    // The range must hold at least count values; count 3, min 0, max 3 yields an ordering of
	    // 0, 1, 2.
	    if( count < 0 || max < min || max - min < count )
	    {	
	      //error preventing mistakes
	      return null;
	    }
	 
	    //assume count is smallish number compared to max - min
	    int[] output = new int[count];
	    for( int i = 0; i < count; i++ )
	    {
	      bool done;
	      int next;
	      do
	      {
	        done = true;
	        // Unity's int Random.Range excludes max.
	        next = Random.Range( min, max );
	        for( int j = 0 ; j < i ; j++ )
	        {
	          if( next == output[j] )
	          {
	            done = false;
	            break;
	          }
	        }
	      }while( !done );
	      output[i] = next;
	    }
	 
	    return output;
	  }
}
