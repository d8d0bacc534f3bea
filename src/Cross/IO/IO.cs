namespace Cross.IO {}
