/*
 * Tracks a void ratio for each sample of a DeformableTerrain and lowers samples where a
 * TerrainModifier's rigidbody presses down on them. OnContact spreads each contact's sinking depth
 * over the four surrounding samples through TestCompactSample. That method scales the depth by
 * void ratio and mass over density, and keeps only the deepest value per sample in a bucket array
 * plus a dirty list. Afterwards each dirty sample is applied once by CompactSample, and its bucket
 * entry is zeroed for the next call.
 */
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
public class Compactor
{
  private DeformableTerrain _terrain;

  private int _nSamplesX;
  private int _nSamplesZ;

  /// <summary>
  /// Void ratio per sample, starting at initialVoidRatio; 0 means fully compacted, and
  /// TestCompactSample then leaves that sample alone.
  /// </summary>
  private float[,] _compactionRatio;

  // searching for dirty Samples
  private float[,] _bucketingBestContacts;
  private Vector2[] _bucketingListOfDirtySamples;
  /// <summary>
  /// Number of valid entries at the front of the dirty list; OnContact sets it back to 0 when it
  /// finishes.
  /// </summary>
  private int _bucketingSampleCounter;
	
  public Compactor(DeformableTerrain terrain, float initialVoidRatio)
  {
    _terrain = terrain;
    _nSamplesX = _terrain.NumSamplesX;
    _nSamplesZ = _terrain.NumSamplesZ;

    _compactionRatio = new float[_nSamplesX, _nSamplesZ];
    for (int x = 0; x < _nSamplesX; ++x)
    {
      for (int z = 0; z < _nSamplesZ; ++z)
      {
        _compactionRatio[x, z] = initialVoidRatio;
      }
    }


    // A value of 0 means the sample has not been touched during the current OnContact, which
    // TestCompactSample relies on to add each sample to the dirty list at most once.
    _bucketingBestContacts = new float[_nSamplesX, _nSamplesZ];
    for (int x = 0; x < _nSamplesX; ++x)
    {
      for (int z = 0; z < _nSamplesZ; ++z)
      {
        _bucketingBestContacts[x, z] = 0f;
      }
    }

    // The dirty list has one entry per sample. Each contact can mark up to four samples, and every
    // sample is added at most once per OnContact.
    _bucketingListOfDirtySamples = new Vector2[_nSamplesX * _nSamplesZ];
    for (int x = 0; x < _bucketingListOfDirtySamples.Length; ++x)
    {
      _bucketingListOfDirtySamples[x] = Vector2.zero;
    }
  }

  public float GetCompactionRatio(int x, int z)
  {
    return _compactionRatio[x, z];
  }
		
  public void OnContact(TerrainModifier modifier, Collision collision)
  {
    if (collision.contactCount <= 0)
    {
      return;
    }

    ContactPoint[] contacts = new ContactPoint[collision.contactCount];
    collision.GetContacts(contacts);

    Vector3 velocity = modifier.Velocity;
    float rbMass = collision.rigidbody.mass;
    // Downward distance the modifier covers in one fixed step; it caps every contact's depth, so
    // an upward-moving modifier gives a negative cap and all its contacts are skipped.
    float maxHeight = Vector3.Dot(Vector3.down, velocity * Time.fixedDeltaTime);

    foreach (ContactPoint contact in contacts)
    {
      float verticalSpeed = Vector3.Dot(velocity, contact.normal);

      int iX, iZ;
      float kX, kZ;
      MathUtils.GetBilinealInterpolationInfo(_terrain, contact.point.x, contact.point.z, out iX, out iZ, out kX, out kZ);

      // Depth grows with the speed along the contact normal, e.g. compactionSpeed 2,
      // fixedDeltaTime 0.02 and speed 1.5 give 0.06 before the cap.
      float height = _terrain.compactionSpeed * Time.fixedDeltaTime * verticalSpeed;
      if (height > maxHeight)
      {
        height = maxHeight;
      }
      if (height < 0)
      {
        continue;
      }

      // Bilinear weights sum to 1; with kX 0.25 and kZ 0.5 the four corners get 0.375, 0.125,
      // 0.125 and 0.375 of the depth.
      TestCompactSample(iX, iZ, height * (1f - kX) * (1f - kZ), rbMass);
      TestCompactSample(iX + 1, iZ, height * kX * (1f - kZ), rbMass);
      TestCompactSample(iX + 1, iZ + 1, height * kX * kZ, rbMass);
      TestCompactSample(iX, iZ + 1, height * (1f - kX) * kZ, rbMass);
    }

    // Applying only after all contacts means each sample is lowered once by its deepest contact,
    // not once per contact; zeroing the bucket restores the untouched marker.
    for (int i = 0; i < _bucketingSampleCounter; ++i)
    {
      Vector2 sample = _bucketingListOfDirtySamples[i];
      CompactSample((int)sample.x, (int)sample.y, _bucketingBestContacts[(int)sample.x, (int)sample.y]);
      _bucketingListOfDirtySamples[i] = Vector2.zero;
      _bucketingBestContacts[(int)sample.x, (int)sample.y] = 0f;
    }
    _bucketingSampleCounter = 0;
  }

  private void TestCompactSample(int sampleX, int sampleZ, float height, float rbMass)
  {
    if (sampleX < 0 || sampleX >= _terrain.NumSamplesX
      || sampleZ < 0 || sampleZ >= _terrain.NumSamplesZ)
    {
      return;
    }

    float compaction = _compactionRatio[sampleX, sampleZ];
    if (compaction <= 0)
    {
      return;
    }

    float sampleDensity = _terrain.GetSampleDensity(sampleX, sampleZ);
    // Heavier bodies on less dense samples sink further, e.g. mass 2 on density 4 halves the
    // depth, then the void ratio scales it again.
    float spacialDensity = rbMass / sampleDensity;
    height *= compaction * spacialDensity;

    float sampleHeight = _terrain.GetHeight(sampleX, sampleZ);
    // A sample cannot sink deeper than its void fraction of its current height.
    float maxHeight = compaction * sampleHeight;
    if (height > maxHeight)
    {
      height = maxHeight;
    }

    // Only a deeper candidate replaces the stored one; a bucket still at 0 means this is the first
    // hit, so the sample is appended to the dirty list.
    if (_bucketingBestContacts[sampleX, sampleZ] < height)
    {
      if (_bucketingBestContacts[sampleX, sampleZ] <= 0)
      {
        _bucketingListOfDirtySamples[_bucketingSampleCounter++] = new Vector2(sampleX, sampleZ);
      }
      _bucketingBestContacts[sampleX, sampleZ] = height;
    }
  }

  /// <summary>
  /// Recomputes the void ratio from the volume removed, e.g. ratio 0.4 and base volume 10 give
  /// solid 6 and void 4; removing 2 leaves void 2 and a new ratio of 2 / 8 = 0.25.
  /// </summary>
  private void CompactSample(int sampleX, int sampleZ, float height)
  {
    _terrain.SetHeightOffset(sampleX, sampleZ, -height);

    _terrain.ResetTargetHeight(sampleX, sampleZ);


    float compaction = _compactionRatio[sampleX, sampleZ];
    float baseVolume = _terrain.GetSampleVolume(sampleX, sampleZ, float.MaxValue);
    float baseSolidVolume = (1 - compaction) * baseVolume;

    float newSampleVolume = compaction * baseVolume - _terrain.GetSampleVolume(sampleX, sampleZ, height * _terrain.MaxSizeY);
    // When all void volume is gone the sample is marked fully compacted, and later contacts skip
    // it.
    if (newSampleVolume <= 0)
    {
      _compactionRatio[sampleX, sampleZ] = 0f;
      return;
    }
    float newCompaction = newSampleVolume / (newSampleVolume + baseSolidVolume);

    _compactionRatio[sampleX, sampleZ] = newCompaction;
  }
}
}
