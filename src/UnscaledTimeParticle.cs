using UnityEngine;

//Небольшой костылёк для поведения Particle при паузе
[RequireComponent(typeof(ParticleSystem))]
public class UnscaledTimeParticle : MonoBehaviour
{

	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		GetComponent<ParticleSystem>().Simulate(Time.unscaledDeltaTime, true, false);
	}
}
