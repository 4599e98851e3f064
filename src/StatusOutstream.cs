/*
 * Holds no state or behaviour beyond a parameterless constructor.
 */
using UnityEngine;

public class StatusOutstream 
{

    public StatusOutstream(){}
  
}
