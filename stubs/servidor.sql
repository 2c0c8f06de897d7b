-- Stand-in do banco `servidor` no servidor do fornecedor: a última versão, os hashes SHA-256 dos
-- arquivos que o instalador baixa e a senha do acesso remoto. Só o duck.sql existe aqui
-- (stubs/duck.sql); os demais arquivos não, e o seu hash fica em zeros.
DROP DATABASE IF EXISTS servidor;
CREATE DATABASE servidor;
USE servidor;

CREATE TABLE versao (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  version varchar(20) NOT NULL,
  build varchar(20) NOT NULL
);
INSERT INTO versao (version, build) VALUES ('1.0.0', '100'), ('1.0.1', '101');

CREATE TABLE hash (
  arquivo varchar(100) NOT NULL PRIMARY KEY,
  hash char(64) NOT NULL
);
INSERT INTO hash (arquivo, hash) VALUES
('duck.sql', '59e9028804b0d97e64ae6ed4521afabda017183b0298c22ac56beaeb49a6f5bd'),
('ndp48-x86-x64-allos-enu.exe', REPEAT('0', 64)),
('mariadb-10.3.17-win32.msi', REPEAT('0', 64)),
('mariadb-10.3.17-winx64.msi', REPEAT('0', 64)),
('Duck_Server.zip', REPEAT('0', 64)),
('dlls.zip', REPEAT('0', 64)),
('Schemas.zip', REPEAT('0', 64)),
('DanfePrinter.zip', REPEAT('0', 64)),
('SvCloud.zip', REPEAT('0', 64)),
('vc_redist.x86.exe', REPEAT('0', 64)),
('vc_redist.x64.exe', REPEAT('0', 64)),
('cep_new.zip', REPEAT('0', 64));

CREATE TABLE anydesk (
  senha varchar(100) NOT NULL
);
INSERT INTO anydesk (senha) VALUES ('acesso-remoto-1');
