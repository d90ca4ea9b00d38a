namespace PrideMex.ApplicationDatabase {
	public enum  BundledFileVerificationResult {	// public results from BundledFileVerificationDelegate
		Verified,							// file matches recorded length and SHA-1 hash value
		FileNotFound,						// file not found in bundle
		LengthMismatch,						// file length in bundle doesn't match db value
		HashMismatch,						// SHA-1 hash of bundled file doesn't match recorded 
		Indeterminate						// verification was not performed on the file
	}
}
