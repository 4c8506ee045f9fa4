using UnityEngine;

public class ScorchMarkFactory{
    
}
